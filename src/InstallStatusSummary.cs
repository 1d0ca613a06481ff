namespace MainProg
{
	/// <summary>
	/// Counts per status rather than per-product flags; all counts start at zero.
	/// </summary>
	internal class InstallStatusSummary
	{
		private int ProductsNodeUnchecked { get; set; }// instead of boolean array, only count is needed
		private int ProductsNodeDisabled { get; set; }
		private int ProductsNodeInstalled { get; set; }
		internal int ProductsInstalled { get; set; }
		private int ProductsMinorUpgrade { get; set; }
		internal int ProductNamesNoOf { get; set; }
		internal int ProductsAvailableOnThisMedia { get; set; }

		internal InstallStatusSummary()
		{
			ResetCounters();
		}

		/// <summary>
		/// Call this before recounting for a new scan, otherwise counts from the previous pass add
		/// up.
		/// </summary>
		internal void ResetCounters()
		{
			ProductsNodeUnchecked = 0;
			ProductsNodeDisabled = 0;
			ProductsNodeInstalled = 0;
			ProductsAvailableOnThisMedia = 0;
			ProductsInstalled = 0; // only one "flag" - true if installed version equal resp. higher than packaged version
			ProductNamesNoOf = 0;
			ProductsMinorUpgrade = 0; // only one "flag" - true if setup is minor/small upgrade 1.5.3 -> 1.5.7 by skipping installation, ...
		}
	}
}
