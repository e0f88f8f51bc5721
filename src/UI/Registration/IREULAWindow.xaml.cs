/*
 * Shows the licence text, loaded from a resource compiled into the application, in a window that
 * OK closes.
 */
using System;
using System.IO;
using System.Windows;

namespace BDUT.UI.Registration
{
    /// <summary>
    /// Shows the licence agreement shipped as the resource EULA.txt.
    /// </summary>
    public partial class IREULAWindow : Window
    {
        public IREULAWindow()
        {
            // Must come first: it creates tb_eula, which the next block fills.
            InitializeComponent();

            using (StreamReader reader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/UI/Registration/EULA.txt")).Stream))
            {
                tb_eula.Text = reader.ReadToEnd();
            }
        }

        private void btn_ok_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
