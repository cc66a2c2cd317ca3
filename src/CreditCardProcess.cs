/*
 * Charges a card through an XML-over-HTTP gateway in two steps that share one Transaction. The
 * constructor fills that Transaction from caller input on top of the Globals credentials. getToken
 * posts an alias-create request, and on response code 005 it swaps CardNumber for the returned
 * alias and calls sendCreditCardCharge, which posts a sale using that alias. Each step writes
 * Approved and ResponseMessage back onto the shared Transaction, so getToken returns the message
 * from whichever step ran last. Every value placed into a request passes through XmlText first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Wpf.Ui.Gallery
{
	public class Transaction
	{
		public string XWebID { get; set; }
		public string AuthKey { get; set; }
		public string TerminalID { get; set; }
		public string Name { get; set; }
		public string InvoiceNumber { get; set; }
		public string Email { get; set; }
		public decimal Amount { get; set; }
		public string CardNumber { get; set; }
		public string ExpDate { get; set; }
		public string Cvv { get; set; }
		public string Zip { get; set; }
		public string PhoneNumber { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Null means no response has been handled yet, and true is set only by a sale answered
		/// with code 000.
		/// </summary>
		public bool? Approved { get; set; }
		public string RefNumber { get; set; }
		public string ResponseMessage { get; set; }

	}

	internal class CreditCardProcess
	{
		string exePath = "C:\\Follow";
		string reqPath = "C:\\Follow";

		/// <summary>
		/// The constructor always overwrites CardNumber and ExpDate, so these initial values never
		/// reach a request.
		/// </summary>
		public Transaction t = new Transaction()
		{
			XWebID = Globals.XWebID,
			AuthKey = Globals.AuthKey,
			TerminalID = Globals.TerminalID,
			CardNumber = "5413330089604111",
			ExpDate = "1225"
		};

		public CreditCardProcess(string phone, string card, string expdate, decimal amount, string name, string orderno,
			string zip)
		{
			t.PhoneNumber = phone;
			// Trim throws on null, so card, expdate and zip must be non-null, while phone, name
			// and orderno are stored as given.
			t.CardNumber = card.Trim();
			t.ExpDate = expdate.Trim();
			t.Amount = amount;
			t.Name = name;
			t.InvoiceNumber = orderno;
			t.Zip = zip.Trim();
		}

		public string getToken()
		{
			//request for card alias
			Console.WriteLine("Getting Token for Card");
			var gwRequest =
				@"<GatewayRequest><SpecVersion>XWeb3.7</SpecVersion><XWebID>" + XmlText(t.XWebID) + "</XWebID><AuthKey>" +
				XmlText(t.AuthKey) + "</AuthKey><TerminalID>" + XmlText(t.TerminalID) + "</TerminalID><POSType>PC</POSType><PinCapabilities>" +
				"FALSE</PinCapabilities><TrackCapabilities>NONE</TrackCapabilities><AcctNum>" + XmlText(t.CardNumber) + "</AcctNum><ExpDate>" +
				XmlText(t.ExpDate) + "</ExpDate><TransactionType>AliasCreateTransaction</TransactionType></GatewayRequest>";

			string url = "https://test.t3secure.net/x-chargeweb.dll";
			var httpRequest = (HttpWebRequest)WebRequest.Create(url);
			httpRequest.KeepAlive = false;
			httpRequest.ProtocolVersion = HttpVersion.Version10;
			httpRequest.Method = "POST";
			// With ASCII encoding, non-ASCII characters become '?', and ContentLength is taken
			// from this same array, so the two always match.
			byte[] data = Encoding.ASCII.GetBytes(gwRequest);
			httpRequest.ContentType = "application/x-www-form-urlencoded";
			httpRequest.ContentLength = data.Length;
			using (var stream = httpRequest.GetRequestStream())
			{
				stream.Write(data, 0, data.Length);
			}

			// Nothing here catches exceptions from GetResponse or XDocument.Parse, so they reach
			// the caller.
			using (var response = (HttpWebResponse)httpRequest.GetResponse())
			{
				using (var sr = new StreamReader(response.GetResponseStream()))
				{
					string results = sr.ReadToEnd();
					Console.WriteLine(results);
					Console.WriteLine(response.StatusCode);
					if (response.StatusCode == HttpStatusCode.OK)
					{
						XDocument doc = XDocument.Parse(results);
						// Code 005 is the only answer that leads on to a sale, and the alias
						// replaces the card number for the later request.
						if (doc.Element("GatewayResponse").Element("ResponseCode").Value == "005")
						{
							t.CardNumber = doc.Element("GatewayResponse").Element("Alias").Value;
							// Approved stays false if the sale throws, and otherwise
							// sendCreditCardCharge overwrites it.
							t.Approved = false;
							t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
							// The sale's boolean is discarded, so callers see the outcome only
							// through t.ResponseMessage and t.Approved.
							sendCreditCardCharge();
						}
						else
						{
							t.Approved = false;
							t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
						}
					}
					else
					{
						t.Approved = false;
						t.ResponseMessage = "Failed to Get Token!";
					}
				}
			}

			return t.ResponseMessage;
		}

		public bool ProcessCreditCard()
		{
			bool bRet = false;
			return bRet;
		}

		private static string XmlText(string value)
		{
			// Escape turns < > & " ' into entities, and null becomes an empty element, e.g. a null
			// Zip yields <ZipCode></ZipCode>.
			return value == null ? string.Empty : SecurityElement.Escape(value);
		}

		public bool sendCreditCardCharge()
		{
			bool bRet = false;
			//sale request
			Console.WriteLine("Sending Card for Processing");
			// The alias stored in t.CardNumber by getToken is sent in the Alias element, so this
			// is meant to run after that step.
			var gwRequest = @"<GatewayRequest><SpecVersion>XWeb3.7</SpecVersion><XWebID>" + XmlText(t.XWebID) + "</XWebID><TerminalID>" +
			                XmlText(t.TerminalID) + "</TerminalID><AuthKey>" + XmlText(t.AuthKey) + "</AuthKey><POSType>PC</POSType>" +
			                "<PinCapabilities>FALSE</PinCapabilities><TrackCapabilities>BOTH</TrackCapabilities><TransactionType>CreditSaleTransaction</TransactionType>" +
			                "<CustomerPresent>FALSE</CustomerPresent><CardPresent>FALSE</CardPresent><Amount>" + t.Amount.ToString(CultureInfo.InvariantCulture) + "</Amount>" +
			                "<InvoiceNumber>" + XmlText(t.InvoiceNumber) + "</InvoiceNumber><ZipCode>" + XmlText(t.Zip) + "</ZipCode>" +
			                "<CustomerName>" + XmlText(t.Name) + "</CustomerName><Alias>" + XmlText(t.CardNumber) + "</Alias><ECI>2</ECI></GatewayRequest>";

			string url = "https://test.t3secure.net/x-chargeweb.dll";

			var httpRequest = (HttpWebRequest)WebRequest.Create(url);
			httpRequest.KeepAlive = false;
			httpRequest.ProtocolVersion = HttpVersion.Version10;
			httpRequest.Method = "POST";
			byte[] data = Encoding.ASCII.GetBytes(gwRequest);
			httpRequest.ContentType = "application/x-www-form-urlencoded";
			httpRequest.ContentLength = data.Length;
			using (var stream = httpRequest.GetRequestStream())
			{
				stream.Write(data, 0, data.Length);
			}

			using (var response = (HttpWebResponse)httpRequest.GetResponse())
			{
				using (var sr = new StreamReader(response.GetResponseStream()))
				{
					string results = sr.ReadToEnd();
					Console.WriteLine(results);
					Console.WriteLine(response.StatusCode);

					// This is checked before parsing because XDocument.Parse throws on an empty
					// string, and the early return also skips the decline message below.
					if (results == "")
					{
						Utility.ShowMessage("Credit Card Processor is not Runnig");
						return false;
					}
					XDocument doc = XDocument.Parse(results);
					// Only code 000 approves, and its ApprovalCode is kept as RefNumber.
					if (doc.Element("GatewayResponse").Element("ResponseCode").Value == "000")
					{
						t.Approved = true;
						t.RefNumber = doc.Element("GatewayResponse").Element("ApprovalCode").Value;
						t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
						bRet = true;
					}
					else
					{
						t.Approved = false;
						t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
					}
				}
			}

			// This runs for every non-000 response, alongside the gateway's own description left
			// in ResponseMessage.
			if (t.Approved == false)
			{
				Utility.ShowMessage("Credit Card Not Approved. Try another form of Payment");
			}

			return bRet;
		}
	}
}
