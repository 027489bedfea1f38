/*
 * Extends a Philips postprocessor with four output data items, two settings from the
 * PHILIPS_SPECIFIC parameter section and two event handlers. The parameters are read into fields.
 * InitializeGenerate then tags each operation whose SPINDLE_PART is YES with ChangeXinY and
 * inverts its arcs and compensation. At OPERATION_BEGIN that tag drives an X/Y address swap when
 * mode_turn_YZ is YES, and spindle-part operations fill the head, orientation and tool point data.
 */
using System;
using ZalsaNia.Cam.NC.PostProcessors.Base;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.DB;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.DB.Items;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.G;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.SX;

namespace ZalsaNia.Cam.NC.PostProcessors.Bases.Philips.Dmg
{
	public class PostProcessorBasePhilipsDmgDmuFD : PostProcessorBasePhilips
	{
		public override void LoadNewPPData()
		{
			base.LoadNewPPData();
			IS_PHILIPS_HEAD_VERTICAL = base.AddPPData("IS_PHILIPS_HEAD_VERTICAL");
			PHILIPS_TOOL_ORIENTATION = base.AddPPData("PHILIPS_TOOL_ORIENTATION");
			PHILIPS_TOOL_POINT = base.AddPPData("PHILIPS_TOOL_POINT");
			IS_G80X = base.AddPPData("IS_G80X");
		}

		public override void LoadParameters()
		{
			base.LoadParameters();
			toolOrientationOffset = base.GetParameterValue("PHILIPS_SPECIFIC", "tool_orientation_offset");
			// A NaN value falls back to 90.
			if (double.IsNaN(toolOrientationOffset))
			{
				toolOrientationOffset = 90.0;
			}
			// Both the data and its generated state are voided first, so an empty or NO setting
			// leaves IS_G80X without a value. Only YES sets it to 1.
			IS_G80X.DataVoid();
			IS_G80X.GeneratedDataVoid();
			// The match ignores case and treats empty text as NO. Any other text only prints a
			// syntax-error debug line.
			switch (base.GetParameterText("PHILIPS_SPECIFIC", "use_G80X").ToUpperInvariant())
			{
			case "YES":
				IS_G80X.Value = 1.0;
				break;
			case "":
			case "NO":
				break;
			default:
				base.DebugPrint(((PostProcessor.KernelTranslator)this.Translator).DebugParameterSyntaxError + "  ([PHILIPS_SPECIFIC]#use_G80X)");
				break;
			}
			// Defaults to NO and changes only on a YES match.
			this.modeTurnYZ = "NO";
			switch (base.GetParameterText("PHILIPS_SPECIFIC", "mode_turn_YZ").ToUpperInvariant())
			{
			case "YES":
				this.modeTurnYZ = "YES";
				return;
			case "":
			case "NO":
				return;
			default:
				base.DebugPrint(((PostProcessor.KernelTranslator)this.Translator).DebugParameterSyntaxError + "  ([PHILIPS_SPECIFIC]#mode_turn_YZ)");
				return;
			}
		}

        public override void InitializeGenerate()
        {
            base.InitializeGenerate();

            // Every operation gets ChangeXinY set, so the OPERATION_BEGIN handler can read a
            // definite YES or NO.
            foreach (PPOperation operation in base.OperationList)
            {
                if (operation.GetDataText("SPINDLE_PART") == "YES")
                {
                    operation.ArcsInverted = true;
                    operation.CompensationInverted = true;

                    operation.SetData("ChangeXinY", "YES");
                }
                else
                {
                    operation.SetData("ChangeXinY", "NO");
                }
            }
        }

		public override void LoadDelegateDatabaseEvent()
		{
			base.LoadDelegateDatabaseEvent();
			base.AddDelegateDatabaseEvent("OPERATION_BEGIN", new DatabaseEvent.GenerateEvent(this.PhilipsDmuFdMillPlus));
			base.AddDelegateDatabaseEvent("DEFINE_OFFSET,CHANGE", new DatabaseEvent.GenerateEvent(this.PhilipsOffsetChange));
		}

		private bool PhilipsDmuFdMillPlus(string inDatabaseEvent)
		{
			if (this.modeTurnYZ == "YES" && base.CurrentOperation != null)
			{
				// The X and Y addresses are fields that keep their value across operations. The
				// else branch therefore restores them after an earlier swapped operation.
				if (base.CurrentOperation.GetDataText("ChangeXinY") == "YES")
				{
					this.GOTO_X.Address = "Y";
					base.CurrentOperation.Configuration.YInverted = true;
					this.GOTO_Y.Address = "X";
				}
				else
				{
					this.GOTO_X.Address = "X";
					base.CurrentOperation.Configuration.YInverted = false;
					this.GOTO_Y.Address = "Y";
				}
			}
			if (base.CurrentOperation != null && base.CurrentOperation.GetDataText("SPINDLE_PART") == "YES")
			{
				this.IS_PHILIPS_HEAD_VERTICAL.Value = 1.0;
				this.IS_PHILIPS_HEAD_VERTICAL.Generate();
				// When the B context equals 180 within length tolerance, the flag is voided after
				// Generate has already run.
				if (PPGeo.IsLengthEqual(base.DatabaseValue("AXIS_B_CONTEXT"), 180.0))
				{
					this.IS_PHILIPS_HEAD_VERTICAL.DataVoid();
					this.IS_PHILIPS_HEAD_VERTICAL.GeneratedDataVoid();
				}
				// For example, an offset of 90 and an S context of 45 give 135.
				this.PHILIPS_TOOL_ORIENTATION.Value = this.toolOrientationOffset + base.DatabaseValue("AXIS_S_CONTEXT");
				if (PPGeo.IsLengthEqual(base.DatabaseValue("AXIS_S_CONTEXT"), 180.0))
				{
					this.PHILIPS_TOOL_POINT.Value = 7.0;
				}
				else
				{
					this.PHILIPS_TOOL_POINT.Value = 1.0;
				}
				// Each remark containing O= overrides the tool point with the text after it, so
				// the last such remark wins. For example, "O=3" gives 3, while non-numeric text
				// leaves NaN and logs a warning.
				foreach (string expression in base.CurrentOperation.UserRemarkList)
				{
					int index = expression.IndexOf("O=");
					if (index >= 0)
					{
						this.PHILIPS_TOOL_POINT.Value = UtilString.ToDouble(expression.Substring(index + 2));
						if (double.IsNaN(this.PHILIPS_TOOL_POINT.Value))
						{
							base.LogFilePrint(((BaseTranslator)Translator).WarningInvalidUserRemark + " (O - " + base.CurrentMachining.DebugName + ").");
						}
					}
				}
			}
			return true;
		}

		private bool PhilipsOffsetChange(string inPpEventName)
		{
			// The decrement applies only when an offset exists and its tool-number index is NaN.
			if (base.CurrentOffset != null && double.IsNaN(base.CurrentOffset.GetDataValue("OFFSET_INDEX_TOOL_NUMBER")))
			{
				OSETNO.Value -= 1.0;
			}
			return true;
		}

		private PPData IS_PHILIPS_HEAD_VERTICAL;
		private PPData PHILIPS_TOOL_POINT;
		private PPData PHILIPS_TOOL_ORIENTATION;
		private PPData IS_G80X;
		private double toolOrientationOffset;
		private string modeTurnYZ;
	}
}
