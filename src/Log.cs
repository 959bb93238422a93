/*
 * Writes text logs and keeps an info file of entries inside a product folder under the user's
 * Desktop. The info file starts with a plain header line from CreateInfoFile, and the entries
 * after it are key,count strings encrypted through Security. Adding and removing copy the whole
 * file into a temp file and then rename that over the original, while reading and searching only
 * scan it. Failures are swallowed and reported as false or 1, with 0 meaning success.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MacMBoxExport
{
	public class Log
	{
		public Log()
		{

		}
		// WriteLog
		public static bool WriteLog(string strMessage)
		{
			// Appends the message unchanged to SavingLog.txt; Append creates the file but not its
			// folder, so the call returns false unless CreateInfoFile has run.
			try
			{
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

				folder += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + "SavingLog.txt";

				FileStream fs = new FileStream(folder, FileMode.Append, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);
				sw.WriteLine(strMessage);
				sw.Close();
				fs.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Like WriteLog, but each line is prefixed with the local time and goes to a file named
		/// after the product; WriteMessageInfo below differs only in its file name.
		/// </summary>
		public static bool WriteErrorLog(string strMessage)
		{
			try
			{
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

				folder += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.PRODUCTNAMEDIR + "ErrorLog.txt";

				FileStream fs = new FileStream(folder, FileMode.Append, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);
				sw.WriteLine(DateTime.Now.ToString() + " " + strMessage);
				sw.Close();
				fs.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

		public static bool WriteMessageInfo(string strMessage)
		{
			try
			{
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

				folder += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.PRODUCTNAMEDIR + "MessageInfo.txt";

				FileStream fs = new FileStream(folder, FileMode.Append, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);
				sw.WriteLine(DateTime.Now.ToString() + " " + strMessage);
				sw.Close();
				fs.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}


		/// <summary>
		/// Creates the folder if needed and, only when the info file is missing, writes it with
		/// just the header, so existing entries survive repeated calls.
		/// </summary>
		public static int CreateInfoFile()
		{
			try
			{
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folder = folder + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;

				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}

				string strFileName = folder + "/" + Constants.Info_File + "";

				StreamWriter writer;
				if (!File.Exists(strFileName))
				{
					FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite);
					writer = new StreamWriter(fs);
					string Filename = Constants.PRODUCTNAMEDIR + " config Info";
					writer.WriteLine(Filename);
					writer.Close();
					fs.Close();
				}
			}
			catch (Exception)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Sets the count of the entry whose key equals sScanInfoData, or appends a new entry.
		/// Example: with an entry Inbox,3, passing Inbox and 7 rewrites it as Inbox,7 and copies
		/// all other lines unchanged.
		/// </summary>
		public static int AddEntryToInfoFile(string sScanInfoData, int iLastCount)
		{
			try
			{
				bool bFound = false;
				// temp file
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folder = folder + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;
				string tmpdestFile = folder + "/" + "temp";
				// A temp file left from an earlier failed run is removed so the copy starts empty.
				if (File.Exists(tmpdestFile))
				{
					File.Delete(tmpdestFile);
				}

				FileStream destfs = new FileStream(tmpdestFile, FileMode.Append, FileAccess.Write);
				using StreamWriter destwriter = new StreamWriter(destfs);

				// Info file
				string srcName = folder + "/" + Constants.Info_File;
				// Throws when the info file is missing, so CreateInfoFile must run first or 1 is
				// returned.
				FileStream srcfs = new FileStream(srcName, FileMode.Open, FileAccess.Read);
				using StreamReader srcreader = new StreamReader(srcfs);
				string readText;

				int i = 0;
				while ((readText = srcreader.ReadLine()) != null)
				{
					if (i > 0)
					{
						// decryption of line
						string decLine = Security.Decrypt(readText, Constants.ENC_DEC_KEY);
						// Entries are compared after decrypting because Encrypt picks a fresh IV
						// each time, so equal text gives different lines. The key is the text
						// before the last comma, so Inbox,Sub,4 has key Inbox,Sub.
						int offset = decLine.LastIndexOf(",");
						if (offset != -1 && decLine.Substring(0, offset) == sScanInfoData) //found string
						{
							bFound = true;
							//encryption of Line entry
							readText = Security.Encrypt(sScanInfoData + "," + iLastCount.ToString(), Constants.ENC_DEC_KEY);
						}
					}
					destwriter.WriteLine(readText);
					if (bFound)
					{
						// After the first match the rest of the file is copied in one piece, so
						// later duplicates stay untouched.
						destwriter.Write(srcreader.ReadToEnd());
						break;
					}
					i++;
				}
				if (!bFound) // last line entry
				{
					//encryption of Line entry
					readText = Security.Encrypt(sScanInfoData + "," + iLastCount.ToString(), Constants.ENC_DEC_KEY);
					destwriter.WriteLine(readText);
				}


				// The writers are flushed and closed before the move so the renamed file holds
				// every line.
				destwriter.Close();
				destfs.Close();

				srcreader.Close();
				srcfs.Close();

				File.Delete(srcName);
				File.Move(tmpdestFile, srcName);

			}
			catch (Exception)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Appends each decrypted entry after the header to data, which must be non-null; on
		/// failure the entries added so far stay in it.
		/// </summary>
		public static int ReadEntryFromInfoFile(ref List<string> data)
		{
			try
			{
				// Info file
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folder = folder + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;
				string strFileName = folder + "/" + Constants.Info_File + "";
				FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
				using StreamReader reader = new StreamReader(fs);
				string readText;

				int i = 0;
				while ((readText = reader.ReadLine()) != null)
				{
					if (i > 0)
					{
						data.Add(Security.Decrypt(readText, Constants.ENC_DEC_KEY));
					}
					i++;
				}

				reader.Close();
				fs.Close();

			}
			catch (Exception)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// On the first entry whose key equals folder, sets flag to true and lastCount to its
		/// count. A missing file sets flag to false, and no match leaves both unchanged. Any
		/// exception, such as a non-numeric count, sets lastCount to 1 and returns 1.
		/// </summary>
		public static int FindEntryInInfoFile(string folder, ref int lastCount, ref bool flag)
		{
			try
			{
				string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folderPath = folderPath + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;
				string strFileName = folderPath + "/" + Constants.Info_File;
				if (!File.Exists(strFileName))
				{
					flag = false;
					return 0;
				}
				FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
				using StreamReader reader = new StreamReader(fs);
				string readText;

				int i = 0;
				while ((readText = reader.ReadLine()) != null)
				{
					if (i > 0)
					{
						string checkStr = Security.Decrypt(readText, Constants.ENC_DEC_KEY);
						int offset = checkStr.LastIndexOf(",");
						if (offset != -1)
						{
							string countVal = checkStr.Substring(offset + 1);
							if (checkStr.Substring(0, offset) == folder)
							{
								flag = true;
								lastCount = Int32.Parse(countVal);
								return 0;
							}
						}
					}
					i++;
				}

				reader.Close();
				fs.Close();
			}
			catch (Exception)
			{
				lastCount = 1;
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Rewrites the info file without any entry whose key equals sScanInfoData and keeps the
		/// header. Unlike AddEntryToInfoFile it scans to the end, so all duplicates are dropped.
		/// </summary>
		public static int RemoveEntryFromInfoFile(string sScanInfoData)
		{

			try
			{
				// Info file
				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folder = folder + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;
				// Temp file
				string destFile = folder + "/" + "temp";
				if (File.Exists(destFile))
				{
					File.Delete(destFile);
				}
				FileStream destfs = new FileStream(destFile, FileMode.Append, FileAccess.Write);
				using StreamWriter destwriter = new StreamWriter(destfs);

				// Info file
				string srcName = folder + "/" + Constants.Info_File;
				FileStream srcfs = new FileStream(srcName, FileMode.Open, FileAccess.Read);
				using StreamReader srcreader = new StreamReader(srcfs);
				string readText;

				int i = 0;
				while ((readText = srcreader.ReadLine()) != null)
				{
					// Not copying the folder containing info
					if (i > 0)
					{
						string checkStr = Security.Decrypt(readText, Constants.ENC_DEC_KEY);
						int offset = checkStr.LastIndexOf(",");
						if (offset != -1 && checkStr.Substring(0, offset) == sScanInfoData) //found string
						{
							i++;
							continue;
						}
					}
					destwriter.WriteLine(readText);
					i++;
				}
				destwriter.Close();
				destfs.Close();

				srcreader.Close();
				srcfs.Close();

				// File removing
				File.Delete(srcName);
				File.Move(destFile, srcName);
			}
			catch (Exception)
			{
				return 1;
			}
			return 0;

		}
		/// <summary>
		/// Sets flag to true when any entry's key equals folder, a comma and one of lList's values:
		/// folder Mail with lList Inbox and Sent matches Mail,Sent,9. No match leaves flag
		/// unchanged, and an exception sets it to false.
		/// </summary>
		public static int CheckForPrevScan(string folder, List<string> lList, ref bool flag)
		{
			try
			{
				string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				folderPath = folderPath + "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR;
				string strFileName = folderPath + "/" + Constants.Info_File;
				if (!File.Exists(strFileName))
				{
					flag = false;
					return 0;
				}
				FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
				using StreamReader reader = new StreamReader(fs);
				string readText;

				int i = 0;
				while ((readText = reader.ReadLine()) != null)
				{
					if (i > 0)
					{
						string checkStr = Security.Decrypt(readText, Constants.ENC_DEC_KEY);
						int offset = checkStr.LastIndexOf(",");
						foreach (string str in lList)
						{
							string id = folder + "," + str;
							if (offset != -1 && checkStr.Substring(0, offset) == id)
							{
								flag = true;
								return 0;
							}
						}
					}
					i++;
				}

				reader.Close();
				fs.Close();
			}
			catch (Exception)
			{
				flag = false;
				return 1;
			}
			return 0;
		}
	}
}
