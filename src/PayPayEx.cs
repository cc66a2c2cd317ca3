/*
 * Declares two plain property bags, a JWT header and a payload, whose lowercase property names
 * serialize unchanged as JSON keys.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Newtonsoft.Json;

namespace Wpf.Ui.Gallery
{
	public class JwtHeader
	{
		public string alg { get; set; }
		public string typ { get; set; }
	}

	public class PayLoad
	{
		public string account_credential { get; set; }
		public string region { get; set; }
		public string type { get; set; }
		public string ts { get; set; }
	}
}
