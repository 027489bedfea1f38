// Stand-in for the CAM system's post-processor kernel and its Philips base, which are not here:
// only the members the DMU FD post calls. Run does the host's part of posting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalsaNia.Cam.NC.PostProcessors.Base;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.DB;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.DB.Items;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.SX;

namespace ZalsaNia.Cam.NC.PostProcessors
{
	public class PostProcessor
	{
		public class KernelTranslator
		{
			public string DebugParameterSyntaxError = "Parameter syntax error";
		}

		public KernelTranslator Translator = new BaseTranslator();
		public TextWriter Output = Console.Out, Log = Console.Error;
		public List<PPOperation> OperationList = new();
		public PPOperation CurrentOperation;
		public PPItem CurrentMachining, CurrentOffset;
		protected PPData GOTO_X, GOTO_Y, OSETNO;
		private List<PPData> ppDataList = new();
		private List<PPItem> parameterList = new();
		private Dictionary<string, DatabaseEvent.GenerateEvent> databaseEventList = new();

		public virtual void LoadNewPPData()
		{
			GOTO_X = AddPPData("GOTO_X");
			GOTO_X.Address = "X";
			GOTO_Y = AddPPData("GOTO_Y");
			GOTO_Y.Address = "Y";
			OSETNO = AddPPData("OSETNO");
		}

		public virtual void LoadParameters()
		{
		}

		public virtual void InitializeGenerate()
		{
		}

		public virtual void LoadDelegateDatabaseEvent()
		{
		}

		public PPData AddPPData(string name)
		{
			PPData data = new PPData(this, name);
			ppDataList.Add(data);
			return data;
		}

		public string GetParameterText(string section, string key) => parameterList.Find(item => item.DebugName == section)?.GetDataText(key) ?? "";

		public double GetParameterValue(string section, string key) => UtilString.ToDouble(GetParameterText(section, key));

		public void AddDelegateDatabaseEvent(string name, DatabaseEvent.GenerateEvent handler) => databaseEventList[name] = handler;

		public double DatabaseValue(string name) => CurrentOperation.GetDataValue(name);

		public void DebugPrint(string text) => Log.WriteLine(text);

		public void LogFilePrint(string text) => Log.WriteLine(text);

		public void Run(string parameterText, string toolpathText)
		{
			parameterList = Parse<PPItem>(parameterText);
			OperationList = Parse<PPOperation>(toolpathText);
			LoadNewPPData();
			LoadParameters();
			LoadDelegateDatabaseEvent();
			InitializeGenerate();
			foreach (PPOperation operation in OperationList)
			{
				CurrentOperation = operation;
				CurrentMachining = operation;
				RaiseDatabaseEvent("OPERATION_BEGIN");
				double offset = operation.GetDataValue("OFFSET");
				if (!double.IsNaN(offset))
				{
					CurrentOffset = operation;
					OSETNO.Value = offset;
					RaiseDatabaseEvent("DEFINE_OFFSET,CHANGE");
				}
				GOTO_X.Value = operation.GetDataValue("X");
				GOTO_Y.Value = (operation.Configuration.YInverted ? -1.0 : 1.0) * operation.GetDataValue("Y");
				ppDataList.ForEach(data => data.Generate());
				Output.WriteLine();
			}
		}

		private void RaiseDatabaseEvent(string name)
		{
			Output.Write(name + " ");
			if (databaseEventList.TryGetValue(name, out DatabaseEvent.GenerateEvent handler))
			{
				handler(name);
			}
		}

		// "[SECTION]" starts an item; "key=value" lines are its data, an operation's REMARK lines its remarks.
		private static List<T> Parse<T>(string text) where T : PPItem, new()
		{
			List<T> items = new();
			foreach (string line in text.Split('\n', StringSplitOptions.TrimEntries))
			{
				string[] pair = line.Split('=', 2);
				if (line.StartsWith("["))
				{
					items.Add(new T { DebugName = line.Trim('[', ']') });
				}
				else if (pair[0] == "REMARK" && items[^1] is PPOperation operation)
				{
					operation.UserRemarkList.Add(pair[1]);
				}
				else if (pair.Length == 2)
				{
					items[^1].SetData(pair[0], pair[1]);
				}
			}
			return items;
		}
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Base
{
	public class BaseTranslator : PostProcessor.KernelTranslator
	{
		public string WarningInvalidUserRemark = "Invalid user remark";
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Bases.Philips
{
	public class PostProcessorBasePhilips : PostProcessor
	{
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Kernel.DB
{
	public static class DatabaseEvent
	{
		public delegate bool GenerateEvent(string inDatabaseEvent);
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Kernel.DB.Items
{
	public class PPData
	{
		public string Name, Address;
		public double Value = double.NaN;
		private PostProcessor postProcessor;
		private string generatedText;

		public PPData(PostProcessor postProcessor, string name)
		{
			this.postProcessor = postProcessor;
			Name = name;
		}

		public void DataVoid() => Value = double.NaN;

		public void GeneratedDataVoid() => generatedText = null;

		// Modal: written only when the text differs from the last written.
		public void Generate()
		{
			string text = (string.IsNullOrEmpty(Address) ? Name + "=" : Address) + Value.ToString(CultureInfo.InvariantCulture);
			if (!double.IsNaN(Value) && text != generatedText)
			{
				postProcessor.Output.Write(text + " ");
				generatedText = text;
			}
		}
	}

	public class PPItem
	{
		public string DebugName;
		private Dictionary<string, string> data = new();

		public string GetDataText(string name) => data.TryGetValue(name, out string text) ? text : "";

		public double GetDataValue(string name) => UtilString.ToDouble(GetDataText(name));

		public void SetData(string name, string text) => data[name] = text;
	}

	public class PPOperation : PPItem
	{
		public bool ArcsInverted, CompensationInverted;
		public PPConfiguration Configuration = new();
		public List<string> UserRemarkList = new();
	}

	public class PPConfiguration
	{
		public bool YInverted;
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Kernel.G
{
	public static class PPGeo
	{
		public static bool IsLengthEqual(double a, double b) => Math.Abs(a - b) < 1e-6;
	}
}

namespace ZalsaNia.Cam.NC.PostProcessors.Kernel.SX
{
	public static class UtilString
	{
		public static double ToDouble(string text) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
	}
}
