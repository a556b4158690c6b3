/*
 * Collects thirteen free-text values in a modal window. Each FieldN property reads its matching
 * text box, GetFieldList returns them in order 1 to 13, and SetFieldValues fills the boxes from a
 * list in that same order, so a list read back after editing lines up index for index with the one
 * passed in. The OK handler marks the dialog accepted, and three preview handlers filter typed
 * text through regular expressions from Constants.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RenraVo.Dialogs
{
    /// <summary>
    /// Interaction logic for RoadCommonDataDialog.xaml
    /// </summary>
    public partial class RoadCommonDataDialog : Window
    {
        public RoadCommonDataDialog()
        {
            InitializeComponent();
        }

        public string Field1
        {
            get { return Field1TextBox.Text; }
        }

        public string Field2
        {
            get { return Field2TextBox.Text; }
        }

        public string Field3
        {
            get { return Field3TextBox.Text; }
        }

        public string Field4
        {
            get { return Field4TextBox.Text; }
        }

        public string Field5
        {
            get { return Field5TextBox.Text; }
        }

        public string Field6
        {
            get { return Field6TextBox.Text; }
        }

        public string Field7
        {
            get { return Field7TextBox.Text; }
        }

        public string Field8
        {
            get { return Field8TextBox.Text; }
        }

        public string Field9
        {
            get { return Field9TextBox.Text; }
        }

        public string Field10
        {
            get { return Field10TextBox.Text; }
        }

        public string Field11
        {
            get { return Field11TextBox.Text; }
        }

        public string Field12
        {
            get { return Field12TextBox.Text; }
        }

        public string Field13
        {
            get { return Field13TextBox.Text; }
        }

        /// <summary>
        /// Always returns exactly thirteen entries, index 0 for Field1 up to index 12 for Field13,
        /// even when the boxes were never filled.
        /// </summary>
        public List<string> GetFieldList()
        {
            return new List<string> { Field1, Field2, Field3, Field4, Field5, Field6, Field7, Field8, Field9, Field10, Field11, Field12, Field13 };
        }

        public void SetFieldValues(List<string> fieldValues)
        {
            // A null list, or one with fewer than thirteen entries, is ignored as a whole and
            // every box is left as it was; entries after index 12 are not used.
            if (fieldValues != null && fieldValues.Count >= 13)
            {
                Field1TextBox.Text = fieldValues[0];
                Field2TextBox.Text = fieldValues[1];
                Field3TextBox.Text = fieldValues[2];
                Field4TextBox.Text = fieldValues[3];
                Field5TextBox.Text = fieldValues[4];
                Field6TextBox.Text = fieldValues[5];
                Field7TextBox.Text = fieldValues[6];
                Field8TextBox.Text = fieldValues[7];
                Field9TextBox.Text = fieldValues[8];
                Field10TextBox.Text = fieldValues[9];
                Field11TextBox.Text = fieldValues[10];
                Field12TextBox.Text = fieldValues[11];
                Field13TextBox.Text = fieldValues[12];
            }
            
        }

        /// <summary>
        /// Setting DialogResult to true is what callers check after ShowDialog to know the values
        /// were accepted.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Marking the event handled cancels the keystroke, so only input the pattern matches
        /// reaches the box; e.Text is the newly typed text, not the box's whole content.
        /// </summary>
        private void PreviewTextInputPositiveInteger6(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Constants.KELDinputPositiveIntegerNumber6.IsMatch(e.Text);
        }

        private void PreviewTextInputPositiveDecimalNumber(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Constants.KELDinputPositiveDecimalNumber.IsMatch(e.Text);
        }

        private void PreviewTextInputDate(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Constants.KELDinputDate.IsMatch(e.Text);
        }

    }

}
