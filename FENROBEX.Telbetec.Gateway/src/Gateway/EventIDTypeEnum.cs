/*
 * Maps device event names to numeric codes that run contiguously from 0x01 to 0x1F, thirty-one
 * entries with no gaps or duplicates.
 */
namespace FENROBEX.Telbetec.Gateway
{
    public enum EventIDTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so zero matches no member, and casting an unknown code still
        /// yields an enum value that has no name.
        /// </summary>
        PowerOn = 0x01,
        ModifiedParameterRewritten = 0x02,
        EventHistoryCleared = 0x03,
        EnergyHistoryCleared = 0x04,
        E7OverTempErrorActivated = 0x05,
        E7OverTempErrorDeactivated = 0x06,
        CapacitorGroupPerformedErrFound = 0x07,
        CapacitorGroupPerformedNoErrFound = 0x08,
        CCTPolarityWasChangedAutomatically = 0x09,
        E6SynchronizationErrMeasurementDisabled = 0x0A,
        E6SynchronizationErrCleared = 0x0B,
        TimeSettingsWasChanged = 0x0C,
        DateSettingsWasChanged = 0x0D,
        SystemFailedToRecoverCRCErrFactoryDefaultActivated = 0x0E,
        AutomaticOperationModeHasBeenSet = 0x0F,
        ManualOperationModeHasBeenSet = 0x10,
        SystemShutDownALARMSignalON = 0x11,
        ParallelResonanceHasBeenDetected = 0x12,
        /// <summary>
        /// Setting and clearing the alarm signal use adjacent codes, 0x13 and 0x14.
        /// </summary>
        ALARMSignalWasSetON = 0x13,
        ALARMSignalWasCleared = 0x14,
        PFControlHasBeenActivated = 0x15,
        ReactiveEnergyControlActivated = 0x16,
        TargetPFSetPointChanged = 0x17,
        TargetkVArSetPointChanged = 0x18,
        DeepVoltageDropControlFunctionENABLED = 0x19,
        DeepVoltageDropControlFunctionDISABLED = 0x1A,
        DeepVoltageDropDetectedAllCapacitorConnected = 0x1B,
        DeepVoltageDropDeactivated = 0x1C,
        FirmwareVersionWasUpgraded = 0x1D,
        TargetVoltageControlSetPointWasChanged = 0x1E,
        /// <summary>
        /// 0x1F is the highest code, so any value above it has no named member.
        /// </summary>
        TargetVoltageControlHasBeenActivated = 0x1F
    }

}
