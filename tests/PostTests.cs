/*
 * Runs the DMU FD post on small inputs and checks the NC text it writes, its log and the marks it
 * sets on operations. Post adds the [PHILIPS_SPECIFIC] header and turns each space into a newline,
 * so every token becomes one parsed line. Each operation writes one line: OPERATION_BEGIN, then
 * DEFINE_OFFSET,CHANGE if it has an OFFSET, then the modal words whose text changed.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalsaNia.Cam.NC.PostProcessors.Base;
using ZalsaNia.Cam.NC.PostProcessors.Bases.Philips.Dmg;
using ZalsaNia.Cam.NC.PostProcessors.Kernel.DB.Items;

public class PostTests
{
	// Posts under [PHILIPS_SPECIFIC] settings; settings and toolpath give their lines separated by spaces.
	private static PostProcessorBasePhilipsDmgDmuFD Post(string settings, string toolpath)
	{
		PostProcessorBasePhilipsDmgDmuFD post = new() { Output = new StringWriter(), Log = new StringWriter() };
		post.Run(("[PHILIPS_SPECIFIC] " + settings).Replace(' ', '\n'), toolpath.Replace(' ', '\n'));
		return post;
	}

	private static string Output(string settings, string toolpath) => Post(settings, toolpath).Output.ToString();

	[Fact]
	public void SettingsInPhilipsSpecific()
	{
		// yEs is accepted as yes, so the case of the value is ignored.
		Assert.Contains("IS_G80X=1", Output("use_G80X=yEs", "[A]"));
		// maybe is neither yes nor no, so nothing is posted for it and each bad key is logged as
		// section#key.
		PostProcessorBasePhilipsDmgDmuFD post = Post("use_G80X=maybe mode_turn_YZ=maybe", "[A]");
		Assert.DoesNotContain("IS_G80X", post.Output.ToString());
		Assert.Contains(post.Translator.DebugParameterSyntaxError + "  ([PHILIPS_SPECIFIC]#use_G80X)", post.Log.ToString());
		Assert.Contains(post.Translator.DebugParameterSyntaxError + "  ([PHILIPS_SPECIFIC]#mode_turn_YZ)", post.Log.ToString());
		// Without an offset, S at 180 gives orientation 270 (see the test below), so the 45 offset
		// brings it to 225.
		Assert.Contains("ORIENTATION=225", Output("tool_orientation_offset=45", "[A] SPINDLE_PART=YES AXIS_S_CONTEXT=180"));
	}

	[Fact]
	public void SpindlePartsAreMarkedBeforePosting()
	{
		// Only the SPINDLE_PART operation gets inverted arcs and compensation and ChangeXinY YES.
		List<PPOperation> operations = Post("", "[A] SPINDLE_PART=YES [B]").OperationList;
		Assert.True(operations[0].ArcsInverted && operations[0].CompensationInverted);
		Assert.Equal("YES", operations[0].GetDataText("ChangeXinY"));
		Assert.False(operations[1].ArcsInverted || operations[1].CompensationInverted);
		Assert.Equal("NO", operations[1].GetDataText("ChangeXinY"));
	}

	[Fact]
	public void SpindlePartsSwapAxesInModeTurnYZ()
	{
		// In mode_turn_YZ, X=10 Y=20 posts as Y10 X-20 on the spindle part; B writes X10 Y20 again
		// because both word texts changed.
		Assert.Matches("Y10 X-20 .*\nOPERATION_BEGIN X10 Y20 \n", Output("mode_turn_YZ=YES", "[A] SPINDLE_PART=YES X=10 Y=20 [B] X=10 Y=20"));
		Assert.Contains("X10 Y20", Output("", "[A] SPINDLE_PART=YES X=10 Y=20"));
	}

	[Fact]
	public void ToolPointAndOrientationFollowSAxisAndRemarks()
	{
		PostProcessorBasePhilipsDmgDmuFD post = Post("", "[A] SPINDLE_PART=YES AXIS_S_CONTEXT=180 [B] SPINDLE_PART=YES AXIS_S_CONTEXT=90 [C] SPINDLE_PART=YES REMARK=O=3 [D] SPINDLE_PART=YES REMARK=O=x");
		// REMARK=O=3 splits at its first '=' into the remark O=3. C keeps orientation 180 from B,
		// so only its tool point 3 is written; D's invalid O=x writes nothing and is logged with
		// key and operation.
		Assert.EndsWith("ORIENTATION=270 PHILIPS_TOOL_POINT=7 \nOPERATION_BEGIN PHILIPS_TOOL_ORIENTATION=180 PHILIPS_TOOL_POINT=1 \nOPERATION_BEGIN PHILIPS_TOOL_POINT=3 \nOPERATION_BEGIN \n", post.Output.ToString());
		Assert.Contains(((BaseTranslator)post.Translator).WarningInvalidUserRemark + " (O - D).", post.Log.ToString());
	}

	[Fact]
	public void HeadVerticalIsWrittenAgainOnlyAfterB180()
	{
		// A and B both write VERTICAL; C does not, because B's axis B was 90, not 180.
		Assert.Matches("^.*VERTICAL.*\n.*VERTICAL.*\nOPERATION_BEGIN \n$", Output("", "[A] SPINDLE_PART=YES AXIS_B_CONTEXT=180 [B] SPINDLE_PART=YES AXIS_B_CONTEXT=90 [C] SPINDLE_PART=YES"));
	}

	[Fact]
	public void OffsetWithoutToolIndexIsOneLower()
	{
		// OSETNO has no address, so it posts as OSETNO=; without a tool index, 55 becomes 54.
		Assert.EndsWith("OSETNO=54 \nOPERATION_BEGIN DEFINE_OFFSET,CHANGE OSETNO=55 \n", Output("", "[A] OFFSET=55 [B] OFFSET=55 OFFSET_INDEX_TOOL_NUMBER=1"));
	}
}
