using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace GalroVex
{
	public static class ClsEncrypt
	{
		//FUNCTION:     EncryptStringOld()
		//input: string
		//returns: 3DES encrypted string

		private static readonly string sPwd = "CHANGE_ME_SECRET" ;
		static MemoryStream msOutput;
		internal static string EncryptStringOld(string Value)
		{
			ICryptoTransform transform = null;
			byte[] bytStore = null;

			SymmetricAlgorithm SA = null;

			SA = new TripleDESCryptoServiceProvider() ;

			byte[] Key = {1,2,3,4,5,6,7,8,
						9,10,11,12,13,14,15,
						16,17,18,19,20,21,22,23,
						24 };

			// DecryptStringOld applies the same reversal, so both methods build identical Key and
			// IV bytes; if either side changes alone, round trips fail.
			Array.Reverse(Key) ;
			SA.Key = Key;

			byte[] IV = {1,2,3,
						4,5,6,7,8};

			Array.Reverse(IV) ;
			SA.IV = IV ;


			//create the transformer
			transform = SA.CreateEncryptor(SA.Key, SA.IV);

			//convert the string to bytes
			bytStore = System.Text.Encoding.UTF8.GetBytes(Value);

			//create the stream
			System.IO.MemoryStream ms = new System.IO.MemoryStream();

			//create the crypto stream and attach it to the memory stream
			CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);

			//and write
			cs.Write(bytStore, 0, bytStore.Length);
			// Writes the final padded block; without this call the output lacks its last 8-byte
			// block.
			cs.FlushFinalBlock();
			cs.Close();

			//return the encrypted string as text
			return Convert.ToBase64String(ms.ToArray());
		}

		//FUNCTION:     DecryptStringOld()
		//Input:        Encrypted String
		//SCOPE:        Public
		//PURPOSE:      To decrypt an encrypted string

		//RETURNS:       a decrypted string
		internal static string DecryptStringOld(string Value)
		{
			ICryptoTransform transform = null;
			MemoryStream ms = null;
			byte[] bytStore = null;

			SymmetricAlgorithm SA = null;

			// Any failure below, including bad Base64 or bad padding, returns a date string
			// instead of throwing, so callers cannot tell it apart from a decrypted value.
			try 
			{

				SA = new TripleDESCryptoServiceProvider() ;

				byte[] Key = {1,2,3,4,5,6,7,8,
							9,10,11,12,13,14,15,
							16,17,18,19,20,21,22,23,
							24 };

				// Must mirror the reversal in EncryptStringOld.
				Array.Reverse(Key) ;
				SA.Key = Key;

				byte[] IV = {1,2,3,4,5,6,7,8};

				Array.Reverse(IV) ;
				
				SA.IV = IV ;
				
				//create the transformer
				transform = SA.CreateDecryptor(SA.Key, SA.IV);


				//Convert the string to an array of bytes - from base -64
				bytStore = Convert.FromBase64String(Value);


				//Now decrypt into a Memory Stream
				ms = new MemoryStream();

				//Create the Crypto Stream and attach it to the Memory Stream
				CryptoStream ks = new CryptoStream(ms, transform, CryptoStreamMode.Write);


				ks.Write(bytStore, 0, bytStore.Length);
				// Checks and strips the padding; a wrong key or damaged input normally throws
				// here.
				ks.FlushFinalBlock();

				ks.Close();
				// Get the Decrypted String
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
			catch
			{
				//error or invalid password
				DateTime dateExpires = DateTime.Today;
				// Go back 15 days
				dateExpires = dateExpires.AddDays(-15);
				//Return it
				return dateExpires.ToOADate().ToString();
			}
		}


		//FUNCTION:     EncryptOrDecryptFile()
		//Input:        String, Byte, Byte, Action
		//SCOPE:        Public
		//PURPOSE:      Encrypt or decrypt a file.
		//RETURNS:      MemoryStream
		

		internal enum CryptoAction : int
		{
			ActionEncrypt = 1,
			ActionDecrypt = 2
		}
		/// <summary>
		/// Only 17 characters fit the buffer: longer passwords throw, shorter ones are zero-padded,
		/// and the hash always covers all 17 bytes. Characters above U+00FF make Convert.ToByte
		/// throw. The key is the first 16 of SHA-1's 20 bytes.
		/// </summary>
		private static byte[] CreateKey(string strPassword)
		{
			char[] strTmp = strPassword.ToCharArray();
			byte[] bytTmp = new byte[16 + 1];
			for (int i = 0; i <= strTmp.GetUpperBound(0); i++)
			{
                    bytTmp[i] = Convert.ToByte(strTmp[i]);
			}
			byte[] bytHash = new SHA1Managed().ComputeHash(bytTmp);
			byte[] bytKey = new byte[16];
			for (int i = 0; i <= 15; i++)
			{
                    bytKey[i] = bytHash[i];
			}
			return bytKey;
		} 

		private static byte[] CreateIV(string strPassword)
		{
			char[] strTmp = strPassword.ToCharArray();
			// Unlike CreateKey, there is no padding here, so the hash covers exactly the password
			// and the key and IV come from different digests.
			byte[] bytTmp = new byte[strTmp.GetUpperBound(0) + 1];
			for (int i = 0; i <= strTmp.GetUpperBound(0); i++)
			{
				bytTmp[i] = Convert.ToByte(strTmp[i]);
			}
			byte[] bytHash = new SHA1Managed().ComputeHash(bytTmp);
			byte[] bytIV = new byte[16];
			// Bytes 4 through 19 give 16 bytes, matching Rijndael's default 128-bit block.
			for (int i = 4; i <= 19; i++)
			{
				bytIV[i - 4] = bytHash[i];
			}
			return bytIV;
		}

		/// <summary>
		/// Any failure shows a message and returns null, so callers must check for null. On success
		/// the returned stream is positioned at its end.
		/// </summary>
		internal static MemoryStream EncryptOrDecryptFile(string strFullInputFile, byte[] bytKey, byte[] bytIV, CryptoAction Direction)
		{
			try
			{
				int bytesRead = 0;
				using (FileStream fsInput = new FileStream(strFullInputFile, FileMode.Open, FileAccess.Read))
				{
					msOutput = new MemoryStream();
					byte[] bytBuffer = new byte[4096 + 1];
					long lngTotBytesProcessed = 0;
					long lngFileLength = fsInput.Length;
					CryptoStream csCryptoStream = null;
					RijndaelManaged symSymmetricAlgorithm = new System.Security.Cryptography.RijndaelManaged();


					switch (Direction)
					{
						case CryptoAction.ActionDecrypt:
							csCryptoStream = new CryptoStream(msOutput, symSymmetricAlgorithm.CreateDecryptor(bytKey, bytIV), CryptoStreamMode.Write);
							break;
					}

					// Stops once the byte count taken from the file before reading is reached.
					while (lngTotBytesProcessed < lngFileLength)
					{
						bytesRead = fsInput.Read(bytBuffer, 0, 4096);
						csCryptoStream.Write(bytBuffer, 0, bytesRead);
						lngTotBytesProcessed = lngTotBytesProcessed + Convert.ToInt64(bytesRead);
					}

					if (csCryptoStream != null)
					{
						// Strips the padding; a wrong key or IV usually throws here and ends in
						// the password message.
						csCryptoStream.FlushFinalBlock();
					}
				}

				return msOutput;
			}
			catch
			{


                if ( Direction == CryptoAction.ActionDecrypt)
                {
                    ModMain.ShowMessage("Please check to make sure that you entered the correctpassword.", "Invalid Password");
				}
                else
                {
                    ModMain.ShowMessage("This file cannot be encrypted.", "Invalid File");
                }
				return null;
			}
		}

		internal static MemoryStream DecryptFile(string strFileToDecrypt)
		{
			//Decrypts the given file into a memory stream.


			return EncryptOrDecryptFile(strFileToDecrypt, CreateKey(sPwd), CreateIV(sPwd), CryptoAction.ActionDecrypt);
		}
	}
}
