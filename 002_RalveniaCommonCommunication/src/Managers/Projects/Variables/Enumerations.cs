/*
 * Defines frame types, location types, configuration flags, pallet orderings and teach results for
 * project variables.
 */
using System;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    public enum FrameType
    {
        RefFrame, PalletFrame
    }

    public enum LocationType
    {
        Cartesian, Angles
    }

    /// <summary>
    /// The flags combine by OR, for example Righty | Above | NoFlip = 0x25 (37); Unchanged (0) sets
    /// no bit, and Single is 0x1000.
    /// </summary>
    [Flags]
    public enum LocationConfiguration
    {
        Unchanged = 0x00,
        Righty = 0x01,
        Lefty = 0x02,
        Above = 0x04,
        Below = 0x08,
        Flip = 0x10,
        NoFlip = 0x20,
        Single = 0x1000
    }
    public enum FramePalletOrder
    {
        Row_Column_Layer,
        Row_Layer_Column,
        Column_Row_Layer,
        Column_Layer_Row,
        Layer_Row_Column,
        Layer_Column_Row
    }

    public enum LocationTeachStatus
    {
        Success = 0,
        FrameNotFound,
        CircularReferenceDetected
    }
}
