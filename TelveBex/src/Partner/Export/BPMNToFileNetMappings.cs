namespace TelveBex.Partner.Export
{
	/// <summary>
	/// The FileNet UI_StepType written for each kind of mapped step. FileNetImport reads the same
	/// numbers back.
	/// </summary>
	public enum BPMNToFileNetMappings
	{
		// WF_STEP_TYPE_LAUNCH
		GeneralStep = 1,
		// WF_STEP_TYPE_GENERAL
		Manual = 2,
		// WF_STEP_TYPE_SUBMAP
		Subprocess = 4,
		// WF_STEP_TYPE_SYSTEM
		Assign = 6,
		// WF_STEP_TYPE_COMPONENT
		Automatic = 8,
	}
}
