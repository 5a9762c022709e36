/*
 * Checks Ext: ZipT stops at the shorter sequence, even beside an endless Generate, and DefaultGet
 * falls back without adding the key.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Parallel runs are off because the tests share Host's static scene state.
/// </summary>
public class ExtTests {
	[Fact]
	public void ZipT_Generate_and_DefaultGet() {
		var letters = new[] { "a", "b", "c" };
		Assert.Equal(new[] { "1a", "2b", "4c" }, Ext.Generate(1, x => x * 2).ZipT(letters).Select(p => p.Key + p.Value));
		Assert.Equal(new[] { "a1" }, letters.Take(1).ZipT(Ext.Generate(1, x => x + 1)).Select(p => p.Key + p.Value));
		var dict = new Dictionary<string, int> { { "a", 1 } };
		Assert.Equal(1, dict.DefaultGet("a", 5));
		Assert.Equal(5, dict.DefaultGet("b", 5));
		Assert.Single(dict);
	}
}
