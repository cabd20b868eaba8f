namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// Nine modes in pitch, max and index groups, each in row, column, layer order. Values run from
    /// 0 to 8 by declaration order.
    /// </summary>
    public enum PalletItemMode
    {
        PalletPitchRow, PalletPitchColumn, PalletPitchLayer,
        PalletMaxRows, PalletMaxColumns, PalletMaxLayers,
        PalletIndexRow, PalletIndexColumn, PalletIndexLayer
    }

    public enum LocationItemMode
    {
        Config, ZClearance, ZWorld
    }

    /// <summary>
    /// Values run from 0 to 7 by declaration order; None (-1) is a profile's group row.
    /// </summary>
    public enum ProfileItemMode
    {
        None = -1,
        Speed, Speed2, Accel, Decel, AccelRamp, DecelRamp, Straight, InRange
    }
}
