/*
 * Shows a notice that a subscription is ending or has ended, with the days left and the command to
 * renew it. The constructor fills the three text blocks and starts a timer that closes the window
 * after ten seconds.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using Microsoft.Win32;
using System.Net.Http;
using Newtonsoft.Json;
using System.Windows.Threading;
using RenraVo;

namespace JalveBex
{
    public partial class Dlg_SubscriptionInfo : Window
    {
        DispatcherTimer timer;

        public Dlg_SubscriptionInfo(int daysLeft, string appName, string command)
        {
            InitializeComponent();

            // Zero and negative counts share this branch, so the second line shows 0 rather than a
            // negative number.
            if (daysLeft <= 0)
            {
                eilute1.Text = $"Programos „{appName}“ prenumerata pasibaigusi!";
                eilute2.Text = "Liko 0 d.";
            }
            else
            {
                eilute1.Text = $"Programos „{appName}“ prenumerata baigiasi!";
                eilute2.Text = $"Liko tik {daysLeft} d.";
            }
            Pastaba.Text = $"Užsakykite prenumeratą suaktyvinę komandą „{command}“.";

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(10);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes this single tick the only one.
            timer.Stop();
            Close();
        }
    }
}
