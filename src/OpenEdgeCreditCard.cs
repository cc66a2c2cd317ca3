/*
 * Runs a card sale against the OpenEdge XWeb gateway for a comma-separated request file and
 * reports the outcome in an .ans file. ReadReqFile parses the request into a TransactionValues and
 * deletes the file. The constructor copies gateway credentials from Globals into that
 * TransactionValues. GetToken posts the card number to obtain an alias and, on success, calls
 * SendCreditCardCharge to post a sale for that alias. Both calls record their outcome on the same
 * TransactionValues, WriteAnsFile writes the YY or NN answer, and the failure paths end the
 * process with exit code 500.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
namespace Wpf.Ui.Gallery
{
	public class OpenEdgeCreditCard
	{
        /// <summary>
        /// A relative name made of "reg", the day's date as MMddyyyy and ".req". It is used only to
        /// derive the answer file name, so that file is created in the current working directory.
        /// </summary>
        private string reqPath = "";
        private string exePath = "";

        public OpenEdgeCreditCard(TransactionValues t)
		{
            Console.WriteLine("OpenEdge Credit Card Processing - Version 1.4");
			string webID = Globals.XWebID;
			string authKey = Globals.AuthKey;
			string terminalID = Globals.TerminalID;

            DateTime todaysDate = DateTime.Now;
			string mmDDyyyy = todaysDate.ToString("MMddyyyy");
            reqPath = "reg" + mmDDyyyy + ".req";
            // The folder that WriteErrorAnsFile searches when clearing old answer files.
            exePath = @"C:\FOLLOW2";

			// The same TransactionValues must be passed to GetToken later, because the XML
			// requests read these credentials from it.
			t.XWebID = webID;
			t.TerminalID = terminalID;
			t.AuthKey = authKey;
        }

        public string GetToken(TransactionValues t)
        {
			string result = "";
            Console.WriteLine("Getting Token for Card");
            // Builds an XML request that asks the gateway to turn the card number and expiry into
            // a stored alias. The values are inserted exactly as they are.
            string strRequest = "<GatewayRequest><SpecVersion>XWeb3.7</SpecVersion><XWebID>" + t.XWebID + "</XWebID><AuthKey>" + t.AuthKey + "</AuthKey><TerminalID>" + t.TerminalID + "</TerminalID><POSType>PC</POSType><PinCapabilities>FALSE</PinCapabilities>" +
                                "<TrackCapabilities>NONE</TrackCapabilities><AcctNum>" + t.CardNumber + "</AcctNum><ExpDate>" + t.ExpDate + "</ExpDate><TransactionType>AliasCreateTransaction</TransactionType></GatewayRequest>";
            string url = "https://gw.t3secure.net/x-chargeweb.dll";

            // Uses HTTP/1.0 without keep-alive, so each call opens its own connection. The body is
            // the ASCII bytes of the XML.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";

            byte[] postBytes = Encoding.ASCII.GetBytes(strRequest);
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postBytes.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                // Send the data.
                requestStream.Write(postBytes, 0, postBytes.Length);
            }
            

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine(new StreamReader(response.GetResponseStream()));

                Console.WriteLine(response.StatusCode);
                using (StreamReader dataReader = new StreamReader(response.GetResponseStream()))
                {
                    string dataResponse = dataReader.ReadToEnd();

                    // Only an HTTP 200 response is parsed.
                    if (response.StatusCode.ToString() == "OK")
                    {

                        XDocument doc = XDocument.Parse(dataResponse);
                        // Response code 005 is treated as success. CardNumber is replaced by the
                        // alias, so the sale request sends the alias instead of the card number.
                        if (doc.Element("GatewayResponse").Element("ResponseCode").Value == "005")
                        {
                            t.CardNumber = doc.Element("GatewayResponse").Element("Alias").Value;
                            // Approved stays false here because SendCreditCardCharge decides the
                            // final approval and message. The returned string keeps the
                            // description from the alias step.
                            t.Approved = false;
                            t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
                            result = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
                            SendCreditCardCharge(t);
                        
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

            // Empty whenever no alias was obtained. Callers read the sale outcome from t, not from
            // this value.
            return result;
        }

		public bool SendCreditCardCharge(TransactionValues t)
        {
            Console.WriteLine("Sending Card for Processing");
            // Amount is written with the invariant culture so the decimal point is always '.', and
            // the text fields are XML-escaped before insertion.
            string strRequest = "<GatewayRequest><SpecVersion>XWeb3.7</SpecVersion><XWebID>" + t.XWebID + "</XWebID><TerminalID>" + t.TerminalID + "</TerminalID><AuthKey>" + t.AuthKey + "</AuthKey><POSType>PC</POSType>" +
                                "<PinCapabilities>FALSE</PinCapabilities><TrackCapabilities>BOTH</TrackCapabilities><TransactionType>CreditSaleTransaction</TransactionType>" +
                                "<CustomerPresent>FALSE</CustomerPresent><CardPresent>FALSE</CardPresent><Amount>" + t.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</Amount><InvoiceNumber>" + System.Security.SecurityElement.Escape(t.InvoiceNumber) + "</InvoiceNumber>" +
                                "<ZipCode>" + System.Security.SecurityElement.Escape(t.Zip) + "</ZipCode><CustomerName>" + System.Security.SecurityElement.Escape(t.Name) + "</CustomerName><Alias>" + System.Security.SecurityElement.Escape(t.CardNumber) + "</Alias><ECI>2</ECI></GatewayRequest>";
            string url = "https://gw.t3secure.net/x-chargeweb.dll";

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";

            byte[] postBytes = Encoding.ASCII.GetBytes(strRequest);
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postBytes.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                // Send the data.
                requestStream.Write(postBytes, 0, postBytes.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine(new StreamReader(response.GetResponseStream()));
                Console.WriteLine(response.StatusCode);
                using (StreamReader dataReader = new StreamReader(response.GetResponseStream()))
                {
                    string dataResponse = dataReader.ReadToEnd();
                    XDocument doc = XDocument.Parse(dataResponse);
                    // Only response code 000 counts as approved. The approval code is kept in
                    // RefNumber, which WriteAnsFile writes after YY.
                    if (doc.Element("GatewayResponse").Element("ResponseCode").Value == "000")
                    {
                        t.Approved = true;
                        t.RefNumber = doc.Element("GatewayResponse").Element("ApprovalCode").Value;
                        t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
                    }
                    else
                    {
                        t.Approved = false;
                        t.ResponseMessage = doc.Element("GatewayResponse").Element("ResponseDescription").Value;
                    }
                 
                }
            }

            // Returns the same flag that was set on t.
            return t.Approved;
        }

        public TransactionValues ReadReqFile(string fileName)
        {
            TransactionValues t = new TransactionValues();

            try
            {
                Console.WriteLine("Req Path: " + fileName);
                string[] XArray;
                // Double quotes are removed and the text is split on every comma, so values cannot
                // contain commas. Field positions are: 2 phone, 3 card, 4 expiry, 5 amount, 6 ZIP,
                // 7 name and 8 invoice; positions 0 and 1 are not read.
                string temp = File.ReadAllText(fileName);
                temp = temp.Replace("\"", "");
                XArray = temp.Split(',');

                t.PhoneNumber = XArray[2].Replace("-", "");
                t.CardNumber = XArray[3].Trim();
                t.ExpDate = XArray[4].Trim();
                // Convert.ToDecimal uses the current culture. A missing field or a bad amount
                // throws into the catch below.
                t.Amount = Convert.ToDecimal(XArray[5].Trim());
                t.Name = XArray[7].Trim();
                t.InvoiceNumber = XArray[8].Trim();
                t.Zip = XArray[6].Trim();


                // The file is deleted only after every field has parsed, so a request that fails
                // to parse stays on disk.
                File.Delete(fileName);
            }
            catch (Exception ex)
            {
                // Any read or parse failure writes a declined answer and ends the process with
                // exit code 500, so the return below is reached only on success.
                t.Approved = false;
                t.ResponseMessage = "Error - No Request File Found - OpenEdge.exe Not configured. Call Daltenia Follow Support or make appointment online!";
                WriteAnsFile(t);
                Console.WriteLine(fileName + " error with input File. " + ex.Message);
                Environment.Exit(500);
            }


            return t;
        }

        public void WriteAnsFile(TransactionValues t)
        {
            // Replacing "req" with "ans" changes only the ".req" extension, because the "reg"
            // prefix does not match. Any old answer file is deleted before the new one is written.
            File.Delete(reqPath.Replace("req", "ans"));
            var writeData = "";

            // The answer is "YY" followed by the approval code, or "NNDeclined - " followed by the
            // gateway or error message.
            if (t.Approved)
                writeData = ("YY" + t.RefNumber);
            else
                writeData = ("NNDeclined - " + t.ResponseMessage);

            File.WriteAllText(reqPath.Replace("req", "ans"), writeData);

            Console.WriteLine("ans written");
        }

        public void WriteErrorAnsFile(string message)
        {
            // Deletes every .ans file directly inside exePath, converting the path through Uri to
            // a local path first.
            string[] allans = Directory.GetFiles(new Uri(exePath).LocalPath, "*.ans", SearchOption.TopDirectoryOnly);
            foreach (string ans in allans)
            {
                File.Delete(ans);
            }

            // A single "N" prefix marks the error and is followed by the message. The process then
            // exits with code 500.
            File.WriteAllText(reqPath.Replace("req", "ans"), "N" + message);

            Console.WriteLine("error ans written");
            Environment.Exit(500);
        }
    }

   
}
