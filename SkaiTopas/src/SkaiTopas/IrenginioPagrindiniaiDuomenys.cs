/*
 * Moves eleven device-material fields between the KorteleData held by this object and a JSON file
 * the user picks. Save copies the fields from KorteleData into this object's public properties,
 * suggests a file name built from them and serializes the whole object with Json.NET. Open
 * deserializes a chosen file into a fresh instance and copies its properties back into
 * KorteleData. The public properties define the JSON shape, and Json.NET's defaults leave the
 * private fields out. Both methods start their dialog in a folder kept in application settings and
 * update that setting once the user confirms the dialog.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace SkaiTopas
{
    /// <summary>
    /// Įrenginio pagrindiniai duomenys. Lygiai tokie pat, kaip ir BaseParams klasėje.
    /// </summary>
    public class IrenginioPagrindiniaiDuomenys
    {
        public string Medz_dan { get; set; }
        public string Matm_dan { get; set; }
        public string Medz_zem { get; set; }
        public string Medziaga { get; set; }
        public string Medz_lub { get; set; }
        public string Matm_lub { get; set; }
        public string Medz_dug { get; set; }
        public string Matm_dug { get; set; }
        public string Lipynes { get; set; }
        public string Yra_vand { get; set; }
        public string Yra_duju { get; set; }

        /// <summary>
        /// The dialogs open in this folder, read from settings in the constructor. Open and Save
        /// update the setting but not this field, so a later call on the same instance still starts
        /// in the old folder.
        /// </summary>
        private string m_DefaultPath;

        private KorteleData m_kortData;

        public IrenginioPagrindiniaiDuomenys(ref KorteleData kortData)
        {
            m_kortData = kortData;
            m_DefaultPath = Properties.Settings.Default.IrenginioDuomenys_Path;
        }

        #region METHODS

        private string GetFileName()
        {
            // For example, Medziaga "PE", Matm_dug "600" and every other property null give
            // "PE600(dan-,lub-,dug-,zem-,lip-,vand-,duj-)", because null strings concatenate as
            // empty.
            string fileName = Medziaga + Matm_dug + "(dan-" + Medz_dan + Matm_dan + ",lub-" + Medz_lub + Matm_lub + ",dug-" + Medz_dug + ",zem-" + Medz_zem + ",lip-" + Lipynes + ",vand-" + Yra_vand + ",duj-" + Yra_duju + ")";

            // Spaces become underscores first, so "2 m" turns into "2_m". Characters that are
            // invalid in file names are then dropped, so "1/2" becomes "12".
            fileName = fileName.Replace(" ", "_");

            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c.ToString(), "");
            }

            return fileName;
        }

        public void Open()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();

            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;

            openFileDialog.Filter = "Įrenginio duomenys|*.json";
            openFileDialog.Title = "Įkelti pagrindinius įrenginio duomenis";

            if (Directory.Exists(m_DefaultPath))
            {
                openFileDialog.InitialDirectory = m_DefaultPath;
            }

            // ShowDialog returns a nullable bool, so the comparison treats a cancel (false) and
            // null the same way and leaves KorteleData untouched.
            if (openFileDialog.ShowDialog() == true)
            {
                using (var reader = new StreamReader(openFileDialog.FileName, Encoding.UTF8))
                {
                    // A fresh instance is deserialized, so this object's own properties keep their
                    // values and only KorteleData receives the loaded fields. Properties absent
                    // from the JSON stay null and overwrite the matching KorteleData fields with
                    // null.
                    IrenginioPagrindiniaiDuomenys jsonObj = JsonConvert.DeserializeObject<IrenginioPagrindiniaiDuomenys>(reader.ReadToEnd());

                    m_kortData.Lipynes = jsonObj.Lipynes;
                    m_kortData.Matm_dan = jsonObj.Matm_dan;
                    m_kortData.Matm_dug = jsonObj.Matm_dug;
                    m_kortData.Matm_lub = jsonObj.Matm_lub;
                    m_kortData.Medziaga = jsonObj.Medziaga;
                    m_kortData.Medz_dan = jsonObj.Medz_dan;
                    m_kortData.Medz_dug = jsonObj.Medz_dug;
                    m_kortData.Medz_lub = jsonObj.Medz_lub;
                    m_kortData.Medz_zem = jsonObj.Medz_zem;
                    m_kortData.Yra_duju = jsonObj.Yra_duju;
                    m_kortData.Yra_vand = jsonObj.Yra_vand;
                }

                // Only the folder is kept, so later dialogs open where this file was found.
                Properties.Settings.Default.IrenginioDuomenys_Path = Path.GetDirectoryName(openFileDialog.FileName);
            }
        }

        public void Save()
        {
            // The properties are refreshed from KorteleData before the dialog, so both the
            // suggested name and the serialized JSON reflect the current values.
            Lipynes = m_kortData.Lipynes;
            Matm_dan = m_kortData.Matm_dan;
            Matm_dug = m_kortData.Matm_dug;
            Matm_lub = m_kortData.Matm_lub;
            Medziaga = m_kortData.Medziaga;
            Medz_dan = m_kortData.Medz_dan;
            Medz_dug = m_kortData.Medz_dug;
            Medz_lub = m_kortData.Medz_lub;
            Medz_zem = m_kortData.Medz_zem;
            Yra_duju = m_kortData.Yra_duju;
            Yra_vand = m_kortData.Yra_vand;

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.Filter = "Įrenginio duomenys|*.json";
            saveFileDialog.Title = "Išsaugoti pagrindinius įrenginio duomenis";
            saveFileDialog.FileName = GetFileName();

            if (Directory.Exists(m_DefaultPath))
            {
                saveFileDialog.InitialDirectory = m_DefaultPath;
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                // Serializing happens only after the user confirms. File.WriteAllText replaces any
                // existing file at the chosen path with the UTF-8 JSON.
                string jsonString = JsonConvert.SerializeObject(this);
                File.WriteAllText(saveFileDialog.FileName, jsonString, Encoding.UTF8);

                // Only the chosen folder is stored, so later Open and Save dialogs on new
                // instances start there.
                Properties.Settings.Default.IrenginioDuomenys_Path = Path.GetDirectoryName(saveFileDialog.FileName);
            }
        }

        #endregion
    }
}
