/*
 * Holds one editable road attribute for WPF binding. The constructor copies a field definition's
 * name, type, length and description, pulls its domain's coded values from
 * DwgSubroutines.DataSet.Domains, and picks the read-only state and background brushes from them.
 * Each property setter raises PropertyChanged only when the value actually changes. IsValid later
 * checks Value against the coded list or the type's rules, writing the message to Error and
 * recolouring ValueBackGround, so a bound view shows the result without further calls. Two
 * instances are equal when their Name matches, whatever their value or type.
 */
using static RenraVo.KELDDataSet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace RenraVo.Classes
{
    public class RoadAttribute : INotifyPropertyChanged, IEquatable<RoadAttribute>
    {
        private string name;
        private string description;
        private string value;
        private string type;
        private CodedValue selectedCodedValue;
        private bool isValueReadOnly;
        private bool isValueEnabled;
        /// <summary>
        /// Maximum character count for String-typed values; IsValid compares Value.Length against
        /// it.
        /// </summary>
        private int length;
        private string error;
        /// <summary>
        /// Brush for the value cell: transparent when editable, light gray when read-only or
        /// matched to a coded value, and #EBA28F after a failed check.
        /// </summary>
        Brush valueBackGround;
        Brush nameBackGround;
        /// <summary>
        /// Copies of the domain's coded values; when non-empty, IsValid accepts only a Value equal
        /// to one of their Code strings.
        /// </summary>
        private List<CodedValue> codedvalues;

        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; NotifyPropertyChanged("Name"); } }
        }

        public string Description
        {
            get { return description; }
            set { if (description != value) { description = value; NotifyPropertyChanged("Description"); } }
        }

        public string Value
        {
            get { return value; }
            set { if (this.value != value) { this.value = value; NotifyPropertyChanged("Value"); } }
        }

        public string Type
        {
            get { return type; }
            set { if (type != value) { type = value; NotifyPropertyChanged("Type"); } }
        }

        public CodedValue SelectedCodedValue
        {
            get { return selectedCodedValue; }
            set { if (selectedCodedValue != value) { selectedCodedValue = value; NotifyPropertyChanged("SelectedCodedValue"); } }
        }

        public bool IsValueReadOnly
        {
            get { return isValueReadOnly; }
            set { if (isValueReadOnly != value) { isValueReadOnly = value; NotifyPropertyChanged("IsValueReadOnly"); } }
        }

        public bool IsValueEnabled
        {
            get { return isValueEnabled; }
            set { if (isValueEnabled != value) { isValueEnabled = value; NotifyPropertyChanged("IsValueEnabled"); } }
        }

        public int Length
        {
            get { return length; }
            set { if (length != value) { length = value; NotifyPropertyChanged("Length"); } }
        }

        public string Error
        {
            get { return error; }
            set { if (error != value) { error = value; NotifyPropertyChanged("Error"); } }
        }

        public Brush ValueBackGround
        {
            get { return valueBackGround; }
            set { if (valueBackGround != value) { valueBackGround = value; NotifyPropertyChanged("ValueBackGround"); } }
        }

        public Brush NameBackGround
        {
            get { return nameBackGround; }
            set { if (nameBackGround != value) { nameBackGround = value; NotifyPropertyChanged("NameBackGround"); } }
        }

        public List<CodedValue> CodedValues
        {
            get { return codedvalues; }
            set {if (codedvalues != value) { codedvalues = value; NotifyPropertyChanged("CodedValues"); } }
        }

        /// <summary>
        /// The value argument defaults to an empty string, which IsValid treats as valid for any
        /// type.
        /// </summary>
        public RoadAttribute(Field field, string value = "")
        {
            this.Name = field.Name;

            // Fields with Privalomas set get a pink name cell, and all others get a white one.
            if (field.Privalomas)
            {
                this.NameBackGround = Brushes.LightPink;
            }
            else
            {
                this.NameBackGround = Brushes.White;
            }
            
            // Null and empty descriptions both become an empty string, so Description is never
            // null after construction.
            if (field.Description != null && field.Description != "")
            {
                this.Description = field.Description;
            }
            else
            {
                this.Description = "";
            }
            this.Value = value;
            this.Type = field.Type;
            this.Error = null;
            this.Length = field.Length;
            this.CodedValues = new List<CodedValue>();
            // A domain name that is not found in Domains leaves CodedValues empty and
            // IsValueReadOnly at its default false, so the value stays free text.
            if (field.DomainName != null && field.DomainName != "")
            {
                // if the domain is found then get the coded vlaues
                if (DwgSubroutines.DataSet.Domains.ContainsKey(field.DomainName))
                {
                    foreach (var codedValue in DwgSubroutines.DataSet.Domains[field.DomainName].CodedValues)
                    {
                        // New CodedValue objects are created, so this attribute's list holds its
                        // own instances rather than the domain's.
                        this.CodedValues.Add(new CodedValue { Name = codedValue.Name, Code = codedValue.Code });
                    }
                    // Attributes backed by a found domain become read-only, which below also
                    // disables the value and paints it light gray.
                    this.IsValueReadOnly = true;
                }
            }
            else
            {
                this.CodedValues = new List<CodedValue>();
                this.IsValueReadOnly = false;
            }

            // The backing fields are set directly here, so no PropertyChanged is raised for
            // SelectedCodedValue or IsValueEnabled during construction.
            this.selectedCodedValue = null;
            this.isValueEnabled = !this.isValueReadOnly;
                        
            if (this.isValueEnabled)
            {
                this.ValueBackGround = Brushes.Transparent;
            }
            else
            {
                this.ValueBackGround = Brushes.LightGray;
            }
        }

        /// <summary>
        /// When the value differs, the Value setter already raises a Value notification and this
        /// method raises a second one, so listeners see two events; an equal value raises none.
        /// </summary>
        public void SetValue(string value)
        {
            if (this.Value != value)
            {
                this.Value = value;
                NotifyPropertyChanged("Value");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; the name passed must match the property name
        /// for bindings to refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion

        public override bool Equals(object obj)
        {
            return Equals(obj as RoadAttribute);
        }

        /// <summary>
        /// The other != null test runs through the overloaded operator, whose EqualityComparer call
        /// handles null without calling back into this method.
        /// </summary>
        public bool Equals(RoadAttribute other)
        {
            return other != null &&
                   Name == other.Name;
        }

        /// <summary>
        /// The hash uses only Name, matching Equals, so two attributes with equal names count as
        /// the same key in a HashSet or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }

        /// <summary>
        /// Two null references compare equal, and one null with one non-null compare unequal;
        /// otherwise Equals(RoadAttribute) decides.
        /// </summary>
        public static bool operator ==(RoadAttribute left, RoadAttribute right)
        {
            return EqualityComparer<RoadAttribute>.Default.Equals(left, right);
        }

        public static bool operator !=(RoadAttribute left, RoadAttribute right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Error is cleared first, so an earlier message never survives, and an empty Value returns
        /// true without touching the background. Attributes with coded values are checked by code
        /// only. Others are checked by the suffix of Type, and a type matching none of the suffixes
        /// passes with the background unchanged.
        /// </summary>
        public bool IsValid()
        {

            bool retVal = true;
            Error = null;
            if (Value.Length > 0)
            {
                if (this.CodedValues.Count > 0)
                {
                    // Matching uses exact, case-sensitive string equality against Code, not Name;
                    // e.g. with codes "1" and "2", the value "01" is rejected.
                    var matchingCodedValue = this.CodedValues.FirstOrDefault(cv => cv.Code == this.Value);
                    if (matchingCodedValue == null)
                    {
                        retVal = false;
                        Error = "Reikšmė '" + this.Value + "' nėra klasifikatoriaus reikšmių sąraše.";
                        var converter = new BrushConverter();
                        ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                    }
                    else
                    {
                        retVal = true;
                        Error = null;
                        // A matched coded value returns the cell to the light gray used for
                        // read-only domain attributes.
                        ValueBackGround = ValueBackGround = Brushes.LightGray;
                    }
                }
                else
                {
                    if (type.EndsWith("Integer"))
                    {
                        int value;
                        // NumberStyles.None allows digits only: "42" passes, while "-5", " 42",
                        // "+7" and "2147483648" (past int.MaxValue) all fail.
                        if (!int.TryParse(this.Value, NumberStyles.None, CultureInfo.InvariantCulture, out value))
                        {
                            retVal = false;
                            Error = "Savybės „" + this.Name + "“ reikšmė nėra sveikasis skaičius arba sveikasis skaičius yra neigiamas";
                            var converter = new BrushConverter();
                            ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                        }
                        else
                        {
                            retVal = true;
                            Error = null;
                            ValueBackGround = Brushes.Transparent;
                        }
                    }
                    else if (type.EndsWith("Double"))
                    {
                        // Commas become dots before parsing, and the change is written back
                        // through Value, raising PropertyChanged; e.g. "3,5" is stored as "3.5".
                        Value = Value.Replace(',', '.');

                        double value;
                        // AllowDecimalPoint alone rejects signs, exponents and group separators:
                        // "3.5" passes, while "-1", "1e3" and "1,000.5" (turned into "1.000.5")
                        // fail.
                        if (!double.TryParse(this.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
                        {
                            retVal = false;
                            Error = "Savybės „" + this.Name + "“ reikšmė nėra realusis skaičius";
                            var converter = new BrushConverter();
                            ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                        }
                        else
                        {
                            retVal = true;
                            Error = null;
                            ValueBackGround = Brushes.Transparent;
                        }
                    }
                    else if (type.EndsWith("String"))
                    {
                        // The limit is inclusive: with Length 10, a 10-character value passes and
                        // an 11-character one fails, and a Length of 0 rejects any non-empty
                        // value.
                        if (Value.Length > this.Length)
                        {
                            retVal = false;
                            Error = "Savybės „" + this.Name + "“ reikšmė yra per ilga (max " + this.Length + " simbolių)";
                            var converter = new BrushConverter();
                            ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                        }
                        else
                        {
                            retVal = true;
                            Error = null;
                            ValueBackGround = Brushes.Transparent;
                        }
                    }
                    else if (type.EndsWith("Date"))
                    {
                        // Checks only that Value starts with four digits, a dash, two digits, a
                        // dash and two digits; e.g. "2021-02-28" passes and "21-02-28" fails.
                        if (!Regex.Match(this.Value, "^\\d{4}-\\d{2}-\\d{2}").Success)
                        {
                            retVal = false;
                            Error = "Savybės „" + this.Name + "“ reikšmė neatitinka trumposios datos formato (pvz.: 2021-02-28)";
                            var converter = new BrushConverter();
                            ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                        }
                        else
                        {
                            retVal = true;
                            Error = null;
                            ValueBackGround = Brushes.Transparent;
                        }
                    }
                }
            }           
            return retVal;
        }


    }
}
