using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using MainProg;

namespace MainProg.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[DebuggerNonUserCode]
	public class Resources
	{
		private static ResourceManager _resMgr;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resMgr, null))
				{
					_resMgr = new ResourceManager("MainProg.Properties.Resources", typeof(Resources).Assembly);
				}
				return _resMgr;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture { get; set; }

		public static Bitmap DestIcon => (Bitmap)ResourceManager.GetObject("DestIcon", Culture);

		public static string MELVENIX_Software___LicenseAgreementText => ResourceManager.GetString("MELVENIX_Software___LicenseAgreementText", Culture);

		public static Bitmap IsDialogBannerOBBEBEX => (Bitmap)ResourceManager.GetObject("IsDialogBannerOBBEBEX", Culture);

		public static Icon Nauticus_Hull => (Icon)ResourceManager.GetObject("Nauticus_Hull", Culture);

		public static Icon Nauticus_Machinery => (Icon)ResourceManager.GetObject("Nauticus_Machinery", Culture);

		public static Icon Nauticus_Machinery_High_Speed => (Icon)ResourceManager.GetObject("Nauticus_Machinery_High_Speed", Culture);

		public static string PackageContents => ResourceManager.GetString("PackageContents", Culture);

		public static Icon Sesam_DeepC => (Icon)ResourceManager.GetObject("Sesam_DeepC", Culture);

		public static Icon Sesam_General => (Icon)ResourceManager.GetObject("Sesam_General", Culture);

		public static Icon Sesam_GeniE => (Icon)ResourceManager.GetObject("Sesam_GeniE", Culture);

		public static Icon Sesam_HydroD => (Icon)ResourceManager.GetObject("Sesam_HydroD", Culture);

		public static Icon Sesam_Manager => (Icon)ResourceManager.GetObject("Sesam_Manager", Culture);

		public static Bitmap Splash_screen_MELVENIX_GL_Software => (Bitmap)ResourceManager.GetObject("Splash_screen_MELVENIX_GL_Software", Culture);

	}
}

namespace MainProg.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
	public sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default => defaultInstance;
	}
}

namespace MainProg
{
	[Localizable(false)]
	internal static class NativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

		public class GuiConsoleWriter : IDisposable
		{
			private bool _disposed;

			[DllImport("kernel32", SetLastError = true)]
			private static extern bool AttachConsole(int dwProcessId);

			internal bool AttachedToConsole { get; private set; }

			public GuiConsoleWriter()
			{
				Program.StdOutWriter = new StreamWriter(Console.OpenStandardOutput())
				{
					AutoFlush = true
				};
				AttachedToConsole = false;
				try
				{
					AttachedToConsole = AttachConsole(-1);
					if (AttachedToConsole)
					{
						Application.EnableVisualStyles();
						Application.SetCompatibleTextRenderingDefault(defaultValue: false);
					}
				}
				catch (Exception ex)
				{
					if (AttachedToConsole)
					{
						Console.WriteLine(ex.ToString());
					}
					else
					{
						MessageBox.Show(ex.ToString());
					}
					Dispose();
				}
			}

			private void Dispose(bool disposing)
			{
				if (!_disposed)
				{
					if (disposing)
					{
						Program.StdOutWriter.Dispose();
					}
					_disposed = true;
				}
			}

			public void Dispose()
			{
				Dispose(disposing: true);
			}
		}
	}
}

namespace MainProg
{
	internal enum NodeiconIndex
	{
		Unchecked = 0,
		CheckedBlack = 1,
		Disabled = 2,
		CheckPartly = 3,
		CheckedBlue = 4,
		UncheckedRed = 5,
		CheckedRed = 6,
		CheckPartlyRed = 7,
		CheckedBluePartly = 8,
		UncheckPartly = 9,
		CheckedBluePartlyRed = 10,
		CheckedBlueRed = 11,
		CheckedGreenPartly = 12,
		UncheckPartlyRed = 13,
		CheckedBlueViolet = 14
	}
}

namespace MainProg.Properties
{
	[Flags]
	public enum ImplicitUseKindFlags
	{
		Default = 7,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8
	}
}

namespace MainProg.Properties
{
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = 1,
		Itself = 1,
		Members = 2,
		WithMembers = 3
	}
}
namespace WindowsInstaller
{
	[ComImport]
	[Guid("000C109D-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Database
	{
		[IndexerName("SummaryInformation")]
		[DispId(2)]
		SummaryInfo this[[In] int UpdateCount = 0]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Interface)]
		View OpenView([In][MarshalAs(UnmanagedType.BStr)] string Sql);
	}
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("000C1090-0000-0000-C000-000000000046")]
	public interface Installer
	{
		[DispId(6)]
		MsiUILevel UILevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Record CreateRecord([In] int Count);

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Session OpenPackage([In][MarshalAs(UnmanagedType.Struct)] object PackagePath, [In] int Options = 0);

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Database OpenDatabase([In][MarshalAs(UnmanagedType.BStr)] string DatabasePath, [In][MarshalAs(UnmanagedType.Struct)] object OpenMode);

		[IndexerName("ProductState")]
		[DispId(17)]
		MsiInstallState this[[In][MarshalAs(UnmanagedType.BStr)] string Product]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(17)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[SpecialName]
		[DispId(18)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ProductInfo([In][MarshalAs(UnmanagedType.BStr)] string Product, [In][MarshalAs(UnmanagedType.BStr)] string Attribute);

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[SpecialName]
		[DispId(40)]
		[return: MarshalAs(UnmanagedType.Interface)]
		StringList get_RelatedProducts([In][MarshalAs(UnmanagedType.BStr)] string UpgradeCode);
	}
	public enum MsiDoActionStatus
	{
		msiDoActionStatusNoAction,
		msiDoActionStatusSuccess,
		msiDoActionStatusUserExit,
		msiDoActionStatusFailure,
		msiDoActionStatusSuspend,
		msiDoActionStatusFinished,
		msiDoActionStatusWrongState,
		msiDoActionStatusBadActionData
	}
	public enum MsiInstallState
	{
		msiInstallStateNotUsed = -7,
		msiInstallStateBadConfig = -6,
		msiInstallStateIncomplete = -5,
		msiInstallStateSourceAbsent = -4,
		msiInstallStateInvalidArg = -2,
		msiInstallStateUnknown = -1,
		msiInstallStateBroken = 0,
		msiInstallStateAdvertised = 1,
		msiInstallStateRemoved = 1,
		msiInstallStateAbsent = 2,
		msiInstallStateLocal = 3,
		msiInstallStateSource = 4,
		msiInstallStateDefault = 5
	}
	public enum MsiOpenDatabaseMode
	{
		msiOpenDatabaseModeReadOnly,
		msiOpenDatabaseModeTransact,
		msiOpenDatabaseModeDirect,
		msiOpenDatabaseModeCreate,
		msiOpenDatabaseModeCreateDirect,
		msiOpenDatabaseModePatchFile = 32
	}
	public enum MsiUILevel
	{
		msiUILevelNoChange,
		msiUILevelDefault,
		msiUILevelNone,
		msiUILevelBasic,
		msiUILevelReduced,
		msiUILevelFull,
		msiUILevelHideCancel = 32,
		msiUILevelProgressOnly = 64,
		msiUILevelEndDialog = 128,
		msiUILevelSourceResOnly = 256
	}
	[ComImport]
	[Guid("000C1093-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Record
	{
		[IndexerName("StringData")]
		[DispId(1)]
		string this[[In] int Field]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(0)]
		int FieldCount
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(0)]
			get;
		}
	}
	[ComImport]
	[Guid("000C109E-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Session
	{
		[IndexerName("Property")]
		[DispId(2)]
		string this[[In][MarshalAs(UnmanagedType.BStr)] string Name]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(2)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(8)]
		MsiDoActionStatus DoAction([In][MarshalAs(UnmanagedType.BStr)] string Action);

		[DispId(20)]
		bool VerifyDiskSpace
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(20)]
			get;
		}
	}
	[ComImport]
	[Guid("000C1095-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[DefaultMember("Item")]
	public interface StringList : IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("000C109B-0000-0000-C000-000000000046")]
	public interface SummaryInfo
	{
		[IndexerName("Property")]
		[DispId(1)]
		object this[[In] int Pid]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
			[DispId(1)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("000C109C-0000-0000-C000-000000000046")]
	public interface View
	{
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(1)]
		void Execute([In][MarshalAs(UnmanagedType.Interface)] Record Params = null);

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Record Fetch();

		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
		[DispId(4)]
		void Close();
	}
}
