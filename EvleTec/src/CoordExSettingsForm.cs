using System;
using System.Windows.Forms;

namespace EvleTec
{
    // Coordinate extractor settings window: the current settings in a property grid, edited in
    // place, with open, save and save as of the settings file
    internal class CoordExSettingsForm : Form
    {
        private readonly CoordExSettingsData m_Settings;
        private readonly PropertyGrid m_Grid;

        public CoordExSettingsForm(CoordExSettingsData settings)
        {
            m_Settings = settings;

            Width = 460;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            m_Grid = new PropertyGrid();
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.SelectedObject = settings;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;

            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.OK;
            buttons.Controls.Add(close);
            buttons.Controls.Add(NewButton("Save as...", m_Settings.SaveAs));
            buttons.Controls.Add(NewButton("Save", m_Settings.Save));
            buttons.Controls.Add(NewButton("Open...", m_Settings.Open));
            CancelButton = close;

            // The grid is added first so that it fills the space the docked buttons leave.
            Controls.Add(m_Grid);
            Controls.Add(buttons);

            UpdateTitle();
        }

        private Button NewButton(string text, Action action)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += (sender, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Coordinate Extractor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Open replaces the values behind the grid, so the grid reads them again.
                m_Grid.Refresh();
                UpdateTitle();
            };
            return button;
        }

        private void UpdateTitle()
        {
            Text = "Coordinate Extractor settings - " + m_Settings.GetFileName();
        }
    }
}
