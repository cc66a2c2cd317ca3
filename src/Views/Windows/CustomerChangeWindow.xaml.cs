/*
 * Collects a current and a new account number and passes them back through QUESTIONANSWER1 and
 * QUESTIONANSWER2 when the window closes. The constructor and Cancel both clear the two answers.
 * Save copies both boxes as they are, with no checks and no database lookup. The keypad and delete
 * buttons change only the second box.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using System.Data.SqlClient;
using Wpf.Ui.Gallery.Services.Contracts;
using System.Net.Http;

namespace Wpf.Ui.Gallery.Views.Windows
{
    /// <summary>
    /// Interaction logic for CustomerChangeWindow.xaml
    /// </summary>
    public partial class CustomerChangeWindow : FluentWindow, IWindow
    {
        public CustomerChangeWindow()
        {
            InitializeComponent();
            Application.Current.Properties["QUESTIONANSWER1"] = "";
            Label2.Visibility = Visibility.Collapsed;
            Application.Current.Properties["QUESTIONANSWER2"] = "";
            tbLabel1.Focus();
        }

        /// <summary>
        /// The keypad fills the new account box: the caller locks the first box, which holds the
        /// current account that the change looks up.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            tbLabel2.Text += b.Content?.ToString();
            tbLabel2.Focus();
        }

        /// <summary>
        /// Clears the whole new-account box, not a single character.
        /// </summary>
        private void Button_Click_Del(object sender, RoutedEventArgs e)
        {
            tbLabel2.Text = "";
            tbLabel2.Focus();
        }

        /// <summary>
        /// An empty second box yields an empty QUESTIONANSWER2, the same value Cancel leaves.
        /// </summary>
        private void LoginClick(object sender, RoutedEventArgs e)
        {

            Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
            Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Application.Current.Properties["QUESTIONANSWER1"] = "";
            Application.Current.Properties["QUESTIONANSWER2"] = "";
            Close();
        }

        /// <summary>
        /// Tab moves from the first box to the second only while the second is visible; otherwise
        /// default tab navigation applies.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            string temp = e.Key.ToString();

            if (e.Key == Key.Tab)
            {
                if (tbLabel1.IsFocused && tbLabel2.Visibility == Visibility.Visible)
                {
                    tbLabel2.Focus();
                }
            }
        }
    }
}
