namespace MainProg
{
	[System.ComponentModel.Localizable(false)]
	internal class JobItemInWork
	{
		public enum InstallAction { Install, Uninstall, Upgrade, Downgrade, Unknown }

		public readonly string JobProductNameThisSetup;
		public readonly bool LastButOneJobItemInQueue;
		public readonly bool LastJobItemInQueue;

		public readonly int JobNodeInstallIndex; // node index of package with {name NodeTag} value in Products.xml (for install)
		public readonly string JobNodeTag; // NodeTag in install.xml: id of package to select in $(idt)Products.idt (for uninstall)

		internal bool Install { get; set; }// set by MakeCmdCommandFile (false = uninstallation)
		/// <summary>
		/// Display noun for the action in SetupCommands; Unknown and any other value give an empty
		/// string, so callers must handle "".
		/// </summary>
		internal string LastJobToDo
		{
			get
			{
				switch (SetupCommands.InstallAction)
				{
				case InstallAction.Install:
					return "Installation";
				case InstallAction.Uninstall:
					return "Uninstallation";
				case InstallAction.Downgrade:
					return "Downgrade";
				case InstallAction.Upgrade:
					return "Upgrade";
				}
				return "";
			}
		}
		/// <summary>
		/// Present-participle form of the same action, with the same empty-string result for
		/// Unknown.
		/// </summary>
		internal string LastJobPrePart
		{
			get
			{
				switch (SetupCommands.InstallAction)
				{
				case InstallAction.Install:
					return "Installing";
				case InstallAction.Uninstall:
					return "Uninstalling";
				case InstallAction.Downgrade:
					return "Downgrading";
				case InstallAction.Upgrade:
					return "Upgrading";
				}
				return "";
			}
		}
		internal InstallPackages.JobStartInfo SetupCommands { get; private set; } // data of install.xml, installpackage.cs on product install
		internal string Installdir { get; private set; } // always the name of the installdir for this product, because defaultinstalldir
		internal string JobActionResultString = "";

		public JobItemInWork(Utils.JobInQueue jobIn)
		{
			JobProductNameThisSetup = jobIn.ProductNameInThisSetup;
			Installdir = jobIn.JinstallPackage.GetInstalldirDefaultOrCusom;// always the name of the installdir for this product - takes defaultdir for install.xml
			// Read from the whole queue, not from jobIn, so every job in one run takes the same
			// direction.
			Install = Program.JobsInQueueQ.InstallAction; // (false = uninstallation)
			if (Install)
			{
				// On install only JobNodeInstallIndex is set; JobNodeTag stays null.
				SetupCommands = jobIn.JinstallPackage.SetupCommands();// for cmd head
				JobNodeInstallIndex = jobIn.NodeIndex; // for cmd making
			}
			else
			{
				// On uninstall only JobNodeTag is set; JobNodeInstallIndex stays 0, which is also
				// a valid index, so check Install first.
				SetupCommands = jobIn.JinstallPackage.UninstallCommands(jobIn.InstalledIndex);// for cmd head
				JobNodeTag = jobIn.NodeTag; // for cmd making
			}
			LastJobItemInQueue = jobIn.LastProductInQueue;
			LastButOneJobItemInQueue = jobIn.LastButOneProductInQueue;
		}
	}
}
