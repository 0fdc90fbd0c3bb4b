using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Shared;

namespace NavigatorShell
{
	/// <summary>
	/// The host seen by the message plug-ins: it hands them the form's check points, last fix, device
	/// state and stored messages. Members with nothing behind them in the form keep the base answers.
	/// </summary>
	internal class NaviAppHost : NaviApplicationBase
	{
		private NavigatorForm form;

		internal NaviAppHost(NavigatorForm form)
		{
			this.form = form;
		}

		public override bool LoadNewChpArray(GroupCheckPoint[] newchparray)
		{
			form.SetCheckPoints(newchparray);
			return true;
		}

		public override TheTrackData GetGPS()
		{
			return form.GetCurrentTrack();
		}

		/// <summary>
		/// The text of the newest message stored in the data folder; "" when there is none. Files
		/// with the prefix the form skips hold unfinished parts, not messages.
		/// </summary>
		public override string GetMessage()
		{
			try
			{
				FileInfo file = new DirectoryInfo(form.DataDirectory).GetFiles()
					.Where(info => !info.Name.StartsWith(EmbeddedDataLoader.bw(5185)))
					.OrderBy(info => info.LastWriteTime).LastOrDefault();
				if (file == null)
					return "";
				using (FileStream input = file.OpenRead())
					return ((AgMessageClass)new XmlSerializer(typeof(AgMessageClass)).Deserialize(input))._AgMessage;
			}
			catch
			{
				return "";
			}
		}

		public override bool[] GetArrayDiscreteInput()
		{
			StateDeviceAG state = form.DeviceState;
			return state == null ? null : state.DiscreteInputs;
		}

		public override bool GetDiscreteInput(int index)
		{
			bool[] inputs = GetArrayDiscreteInput();
			return inputs != null && index >= 0 && index < inputs.Length && inputs[index];
		}

		public override int[] GetArrayAnalogInput()
		{
			StateDeviceAG state = form.DeviceState;
			return state == null ? null : state.AnalogInputs;
		}

		public override int GetAnalogInput(int index)
		{
			int[] inputs = GetArrayAnalogInput();
			return inputs != null && index >= 0 && index < inputs.Length ? inputs[index] : 0;
		}

		public override int[] GetArrayLLS()
		{
			StateDeviceAG state = form.DeviceState;
			return state == null ? null : state.LLSLevel;
		}

		public override int GetLLS(int index)
		{
			int[] levels = GetArrayLLS();
			return levels != null && index >= 0 && index < levels.Length ? levels[index] : 0;
		}
	}
}
