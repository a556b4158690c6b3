/*
 * Identifies a computer by five hardware strings and compares two such identities with some
 * tolerance. ToString joins the five parts with '|' in a fixed order, and the string constructor
 * splits that same text back. Both must keep the same order for a round trip to work.
 */
using System;
using System.Windows;
using System.Management; // need to add System.Management to your project references.
using Microsoft.Win32;

namespace JalveBex
{
    // ManagementObjectSearcher class: https://learn.microsoft.com/en-us/dotnet/fundamentals/runtime-libraries/system-management-managementobjectsearcher
    public struct MachineID(string BBid, string HDDid, string PRid, string SMBIOSid, string MACaddress)
    {
        public string BaseBoardID { get; } = BBid;
        public string HddID { get; } = HDDid;
        public string ProcessorID { get; } = PRid;
        public string SmbiosID { get; } = SMBIOSid;
        public string MacAddress { get; } = MACaddress;

        /// <summary>
        /// Parts are assigned in order, so text with fewer than five '|'-separated pieces keeps the
        /// pieces it has and leaves the rest empty. Null input throws inside the try and leaves all
        /// five empty.
        /// </summary>
        public MachineID(string OtherMachineID) : this("", "", "", "", "") // initializes properties BaseBoardID ... MacAddress
        {
            try
            {
                string[] MIDelements = OtherMachineID.Split('|');
                BaseBoardID = MIDelements[0];
                HddID = MIDelements[1];
                ProcessorID = MIDelements[2];
                SmbiosID = MIDelements[3];
                MacAddress = MIDelements[4];
            }
            catch
            {
                // There is no need to do anything here;
                // the properties are already initialised to empty strings by the constructor chaining.
            }
        }

        public bool IsEqual(MachineID MachineIDtoCompare)
        {
            int eqCount = 0;

            // Counts the matching parts, and three of five are enough. For example, after the disk
            // and the network adapter are swapped, the board, processor and SMBIOS parts still
            // match and the result is true. Empty parts on both sides also count as a match.
            if (this.BaseBoardID == MachineIDtoCompare.BaseBoardID) eqCount++;
            if (this.HddID == MachineIDtoCompare.HddID) eqCount++;
            if (this.ProcessorID == MachineIDtoCompare.ProcessorID) eqCount++;
            if (this.SmbiosID == MachineIDtoCompare.SmbiosID) eqCount++;
            if (this.MacAddress == MachineIDtoCompare.MacAddress) eqCount++;
            if (eqCount >= 3) return true;

            return false;
        }

        public override string ToString()
        {
            return BaseBoardID + "|" + HddID + "|" + ProcessorID + "|" + SmbiosID + "|" + MacAddress;
        }
    }
}
