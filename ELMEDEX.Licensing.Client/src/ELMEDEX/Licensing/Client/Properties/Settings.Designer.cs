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
			string ficConfiguracion = stringBuilder.ToString();
			this.FLog = ficConfiguracion.Replace(StringTable.ad(-836589661), StringTable.ad(-836589644));
			this.FLogEx = ficConfiguracion.Replace(StringTable.ad(-836589639), StringTable.ad(-836589674));
			if (!File.Exists(ficConfiguracion))
			{
				return;
			}
			DataSet dataSet = MiteNia.ELMEDEXCommonLibrary.Xml2DS(ficConfiguracion);
			try
			{
				try
				{
					this.LogC(StringTable.ad(-836589717));
					string valorLog = dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589599)].ToString();
					this.Log = (valorLog == StringTable.ad(-836589788));
					if (this.Log)
					{
						this.FicLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringTable.ad(-836589783) + dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589589)].ToString();
					}
					this.LogC(string.Format(StringTable.ad(-836589763), this.Log, this.FicLog));
				}
				catch (Exception ex)
				{
					this.LogError(StringTable.ad(-836589802) + ficConfiguracion, ex);
				}
				try
				{
					this.LogC(StringTable.ad(-836589888));
					this.FicLogEx = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringTable.ad(-836589783) + dataSet.Tables[StringTable.ad(-836589749)].Rows[0][StringTable.ad(-836589570)].ToString();
					this.LogC(string.Format(StringTable.ad(-836589897), this.FicLogEx));
				}
				catch (Exception ex)
				{
					this.LogError(StringTable.ad(-836589940) + ficConfiguracion, ex);
				}
			}
			catch (Exception ex)
			{
				this.LogError(StringTable.ad(-836589966) + ficConfiguracion, ex);
			}
		}

		private void LogError(string text, Exception e)
		{
			string mensaje = text;
			if (e != null)
			{
				mensaje = string.Concat(new string[]
				{
					text,
					StringTable.ad(-836589988),
					e.Message,
					StringTable.ad(-836590044),
					e.StackTrace
				});
			}
			MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836590026), this.FLogEx, mensaje);
		}

		private void LogC(string text)
		{
			MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836590026), this.FLog, text);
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
