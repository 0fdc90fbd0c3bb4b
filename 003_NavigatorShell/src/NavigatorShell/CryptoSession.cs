// Device authentication: a hardware licence check. The device's secret, which checks its answer
// and gives the session key, is not in this source, so jp and il refuse: no key is made here and
// no setting lets anything pass them. Without a device that answers, the form's timer reports the
// failure and closes the program. im only undoes the PATGD packet's protocol encoding.
using System;
using System.Security.Cryptography;
using System.Text;
using Maler;

namespace NavigatorShell
{
	/// <summary>
	/// One handshake with the device: jj is the challenge sent in the CRYPTO request.
	/// </summary>
	internal class CryptoSession
	{
		private string challenge;

		internal CryptoSession()
		{
			byte[] random = new byte[8];
			new RNGCryptoServiceProvider().GetBytes(random);
			challenge = BitConverter.ToString(random).Replace("-", "");
		}

		internal string jj
		{
			get { return challenge; }
		}

		/// <summary>
		/// Checks the device's answer and would fill the session key; refuses, the key stays as it is.
		/// </summary>
		internal bool jp(string hex, uint[] key)
		{
			return false;
		}
	}

	internal static class CryptoHelper
	{
		/// <summary>
		/// Prepares the check before a handshake; there is nothing to prepare without the secret.
		/// </summary>
		internal static void io()
		{
		}

		/// <summary>
		/// Checks the session key against the device's secret; refuses every key.
		/// </summary>
		internal static bool il(uint[] key)
		{
			return false;
		}

		/// <summary>
		/// Decrypts a PATGD packet (GOST 28147-89 gamma mode; a tail shorter than 8 bytes stays as
		/// sent) and reads it as Windows-1251 text without its zero padding.
		/// </summary>
		internal static string im(byte[] data, uint[] iv, uint[] key)
		{
			byte[] text = (byte[])data.Clone();
			new GOSTAlgorithm(iv, key).gostofb(data, 0, text, 0, data.Length);
			return Encoding.GetEncoding(1251).GetString(text).TrimEnd('\0');
		}
	}
}
