/*
 * Shows the given payment URL in a WebView2 control and watches each navigation for the completion
 * page. When that page starts loading, the payment intent id and client secret are read from its
 * query string, PaymentFinished is set, and the dialog closes with DialogResult true.
 */
using Microsoft.Web.WebView2.Core;
using System.Windows;

namespace Wpf.Ui.Gallery.Views.Windows;


public partial class StripePopupWindow : Window
{

    private readonly string _url;
    public bool PaymentFinished { get; private set; } = false;
    public string ReturnedPaymentIntentId { get; private set; } = "";
    public string ReturnedClientSecret { get; private set; } = "";
    public StripePopupWindow(string url)
    {
        InitializeComponent();

        
        _url = url;
        Loaded += StripePopupWindow_Loaded;

    }
    private async void StripePopupWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // CoreWebView2 exists only after this await, so the handler is attached and Source set
        // afterwards.
        await webView.EnsureCoreWebView2Async();
        webView.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;

        webView.Source = new Uri(_url);
    }

    private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        if (
            e.Uri.StartsWith("https://www.shop-payments.example/completed.html", StringComparison.OrdinalIgnoreCase)
             )
        {
            var uri = new Uri(e.Uri);
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);

            // A missing query parameter yields an empty string.
            ReturnedPaymentIntentId = query["payment_intent"] ?? "";
            ReturnedClientSecret = query["payment_intent_client_secret"] ?? "";
            PaymentFinished = true;

            DialogResult = true;
            Close();
        }
    }
}
