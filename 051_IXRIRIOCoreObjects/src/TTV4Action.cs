using System;

namespace IXRIRIO
{
	/// <summary>
	/// The action the host is doing while values change. actionWrite marks a user edit,
	/// actionGeneral a device or memory-module transfer; actionLoadDefault and actionLoad are the
	/// names the parameters test for resetParameter and READ.
	/// </summary>
	[Flags]
	public enum TTV4Action
	{
		none = 0,
		nothing = none,
		actionWrite = 0x10,
		actionGeneral = 0x20,
		enter = actionWrite | 0x1,
		mouseEvent = actionWrite | 0x2,
		resetParameter = 0x4,
		actionLoadDefault = resetParameter,
		READ = 0x8,
		actionLoad = READ,
		readFromDeviceAction = actionGeneral | 0x40,
		readMemoryModuleAction = actionGeneral | 0x80,
		writeToDeviceAction = actionGeneral | 0x100,
		writeMemoryModuleAction = actionGeneral | 0x200,
		readOnlineMode = 0x400,
		terminatedByUser = 0x800,
		REQUEST_OBJECT_TREE_INVALIDATE = 0x1000,
		TVA_PARAMETER_CONVERSION = 0x2000,
		MethodRead = 0x4000,
		MethodWriteActive = 0x8000
	}

	/// <summary>The host's current action stack and user level, as add-ons and modules see it.</summary>
	public interface IOperatingMode
	{
		TTV4Action tv4Action { get; }
		void pushTV4Action(TTV4Action a_action);
		void popTV4Action();
		int getUserLevel();
		TTV4Action getAction();
		TAllowedOperatingModeActions getAllowedActions();
	}
}
