using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using MiteNia;

namespace ELMEDEX.Licensing.Client.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	[ComVisible(false)]
	public sealed class Settings : ApplicationSettingsBase
	{
		private string FLog = string.Empty;

		private string FLogEx = string.Empty;

		public Settings()
		{
			this.SettingsLoaded += new SettingsLoadedEventHandler(this.SettingsLoadedEventHandler);
		}

		private void SettingsLoadedEventHandler(object sender, SettingsLoadedEventArgs e)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
			stringBuilder.Append(StringTable.ad(-836589617));
			string text = stringBuilder.ToString();
			this.FLog = text.Replace(StringTable.ad(-836589661), StringTable.ad(-836589644));
			this.FLogEx = text.Replace(StringTable.ad(-836589639), StringTable.ad(-836589674));
			if (!File.Exists(text))
			{
				return;
			}
			DataSet dataSet = MiteNia.ELMEDEXCommonLibrary.Xml2DS(text);
			try
			{
				try
				{
					this.LogC(StringTable.ad(-836589717));
					string text2 = dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589599)].ToString();
					this.Log = (text2 == StringTable.ad(-836589788));
					if (this.Log)
					{
						this.FicLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringTable.ad(-836589783) + dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589589)].ToString();
					}
					this.LogC(string.Format(StringTable.ad(-836589763), this.Log, this.FicLog));
				}
				catch (Exception e2)
				{
					string text3 = StringTable.ad(-836589802) + text;
					this.LogError(text3, e2);
				}
				try
				{
					this.LogC(StringTable.ad(-836589888));
					this.FicLogEx = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringTable.ad(-836589783) + dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589570)].ToString();
					this.LogC(string.Format(StringTable.ad(-836589897), this.FicLogEx));
				}
				catch (Exception e3)
				{
					string text4 = StringTable.ad(-836589940) + text;
					this.LogError(text4, e3);
				}
			}
			catch (Exception e4)
			{
				string text5 = StringTable.ad(-836589966) + text;
				this.LogError(text5, e4);
			}
		}

		private void LogError(string text, Exception e)
		{
			string text2 = text;
			if (e != null)
			{
				text2 = string.Concat(new string[]
				{
					text,
					StringTable.ad(-836589988),
					e.Message,
					StringTable.ad(-836590044),
					e.StackTrace
				});
			}
			MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836590026), this.FLogEx, text2);
		}

		private void LogC(string text)
		{
			string eLog = text;
			MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836590026), this.FLog, eLog);
		}

		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		[DefaultSettingValue("False")]
		[UserScopedSetting]
		[DebuggerNonUserCode]
		public bool Log
		{
			get
			{
				return (bool)this[StringTable.ad(-836589599)];
			}
			set
			{
				this[StringTable.ad(-836589599)] = value;
			}
		}

		public static Settings Default
		{
			get
			{
				return Settings.defaultInstance;
			}
		}

		[DebuggerNonUserCode]
		[UserScopedSetting]
		[DefaultSettingValue("WKECOMClient.log")]
		public string FicLog
		{
			get
			{
				return (string)this[StringTable.ad(-836589589)];
			}
			set
			{
				this[StringTable.ad(-836589589)] = value;
			}
		}

		[DebuggerNonUserCode]
		[DefaultSettingValue("WKECOMClientException.log")]
		[UserScopedSetting]
		public string FicLogEx
		{
			get
			{
				return (string)this[StringTable.ad(-836589570)];
			}
			set
			{
				this[StringTable.ad(-836589570)] = value;
			}
		}
	}
}
