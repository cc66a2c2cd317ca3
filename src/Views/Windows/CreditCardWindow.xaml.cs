/*
 * Shows a payment page in a WebView2 control with an API key from a hidden INI file, and on a
 * button press reads the page's window.mytoken into Globals.token and closes. A null token leaves
 * the window open, while a script error shows an alert and stores an empty token.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Wpf.Ui;
using Microsoft.Web.WebView2.Core;
using Microsoft.VisualBasic;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.Services.Contracts;
using Microsoft.Win32;


namespace Wpf.Ui.Gallery.Views.Windows;

public partial class CreditCardWindow : IWindow
{
    public CreditCardWindow()
    {
        InitializeComponent();
        IniFileHidden iniHidden = new IniFileHidden(@"c:\\follow2\cc");
        string key = iniHidden.GetValue("DEFAULT", "XGPApiKey", "");
         webView.Source = new Uri("https://pos-vendor.example/PayFields.html?key=" + key);
    }
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        InitializeWebView();

    }
   

    // Initialize and run JavaScript to retrieve a variable
    private async void InitializeWebView()
    {
        // A JSON null from the page comes back as C# null, which keeps the window open so the user
        // can try again.
        string jsVariableValue = await GetJavaScriptVariableAsync("mytoken");
        if (jsVariableValue == null)
            return;
        Globals.token = jsVariableValue;
        this.Close();
    }

    private async Task<string> GetJavaScriptVariableAsync(string variableName)
    {
        try
        {
            // Define the JavaScript code to retrieve the variable
            string script = $"window.{variableName};";

            // Execute the script in the WebView2 control
            string result = await webView.ExecuteScriptAsync(script);
            // ExecuteScriptAsync returns the value JSON-encoded, so a null or unset variable
            // arrives as the text null, and a string arrives in double quotes: "abc" becomes abc
            // after the trim.
            if (result == "null")
                return null;

            // Return the result
            return result.Trim('"'); ; // Cleaning up the result
        }
        catch (Exception ex)
        {
            Utility.ShowAlert("Error accessing JavaScript variable: " + ex.Message);
            // Errors return an empty string, not null, so the caller still stores it in
            // Globals.token and closes the window.
            return string.Empty;
        }
    }

   
}
