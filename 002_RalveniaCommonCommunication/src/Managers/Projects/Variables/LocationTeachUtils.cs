/*
 * Converts positions between robot coordinates and frame-relative coordinates by following the
 * chain of reference frames held in the project data. Each chain walk finds its starting frame by
 * case-insensitive ReferenceName and then follows RefFrame links up to a frame with no RefFrame,
 * multiplying the offsets together on the way. Each walk returns Success, FrameNotFound or
 * CircularReferenceDetected. Pallet frames also yield slot translations built from the row, column
 * and layer pitches, and a slot index is split into those three parts by PalletOrder.
 * GetRelatedProjectData gathers a frame, every frame below it and the locations that use them.
 * Only the UpdatePosition overloads change the location or frame passed in.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    /// <summary>
    /// Utility functions to resolve frame and location teach positions.
    /// </summary>
    public class LocationTeachUtils
    {
        /// <summary>
        /// Each method enumerates this afresh through OfType, so items added to a live collection
        /// after construction are seen. The readonly field is never replaced.
        /// </summary>
        private readonly IEnumerable<GplProjectData> projectData;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="projectData"></param>
        public LocationTeachUtils(IEnumerable<GplProjectData> projectData)
        {
            this.projectData = projectData;
        }

        /// <summary>
        /// Returns the location relative to a reference frame.
        /// </summary>
        /// <param name="relativeData"></param>
        /// <param name="robotPosition"></param>
        /// <param name="relativePosition"></param>
        /// <returns></returns>
        public LocationTeachStatus GetRelativeLocation(IFrameRelative relativeData, GplTransform robotPosition, out GplTransform relativePosition)
        {
            // Stays null on every non-success return, so callers must check the status before
            // reading it.
            relativePosition = null;
            var refOffsetCumulative = new GplTransform();
            // With no reference frame, the robot position is already the answer and is returned as
            // is.
            if (String.IsNullOrEmpty(relativeData.RefFrame))
            {
                relativePosition = robotPosition;
                return LocationTeachStatus.Success;
            }
            else
            {
                var chainFrames = new List<FrameData>();
                var projectFrames = projectData.OfType<FrameData>().ToArray();
                // Names match case-insensitively. If two frames share a name, FirstOrDefault takes
                // the first one in project order.
                var foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, relativeData.RefFrame, true) == 0);
                while (foundFrame != null)
                {
                    chainFrames.Add(foundFrame);

                    // Each parent's offset is multiplied on the left. After walking B and then its
                    // parent A, the value is A.Offset * B.Offset, with the nearest frame
                    // rightmost.
                    refOffsetCumulative = foundFrame.Offset * refOffsetCumulative;
                    if (String.IsNullOrEmpty(foundFrame.RefFrame))
                    {
                        // A root frame has been reached. The unary minus of the accumulated
                        // product is applied to the robot position to express it relative to the
                        // starting frame.
                        relativePosition = (-refOffsetCumulative) * robotPosition;
                        return LocationTeachStatus.Success;
                    }
                    else
                    {
                        foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, foundFrame.RefFrame, true) == 0);
                    }

                    // Finding a parent that was already walked means the chain loops, for example
                    // A refers to B and B refers back to A. A frame that refers to itself is
                    // caught on its first step. A missing parent is null, is never in the list,
                    // and ends the loop instead.
                    if (chainFrames.Contains(foundFrame))
                    {
                        return LocationTeachStatus.CircularReferenceDetected;
                    }
                }
            }

            // Reached when the first lookup, or any parent lookup, finds no frame with that name.
            return LocationTeachStatus.FrameNotFound;
        }

        /// <summary>
        /// Given a location will return the position with the ref frame taken into consideration.
        /// </summary>
        /// <param name="location"></param>
        public LocationTeachStatus ResolvePosition(LocationData location, out GplTransform resolvedPosition)
        {
            // Starts from the stored Cartesian value, so a location without a reference frame is
            // returned unchanged. On a failure return, the out value holds whatever partial
            // product had been reached.
            resolvedPosition = location.CartesianLocation;

            if (String.IsNullOrEmpty(location.RefFrame))
            {
                return LocationTeachStatus.Success;
            }

            var chainFrames = new List<FrameData>();
            var projectFrames = projectData.OfType<FrameData>().ToArray();

            var foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, location.RefFrame, true) == 0);

            while (foundFrame != null)
            {
                chainFrames.Add(foundFrame);

                // Offsets are applied outward from the nearest frame. For location L in frame B, B
                // in A, and A at the root, the result is A.Offset * (B.Offset * L).
                resolvedPosition = foundFrame.Offset * resolvedPosition;
                if (String.IsNullOrEmpty(foundFrame.RefFrame))
                {
                    return LocationTeachStatus.Success;
                }
                else
                {
                    foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, foundFrame.RefFrame, true) == 0);
                }

                if (chainFrames.Contains(foundFrame))
                {
                    return LocationTeachStatus.CircularReferenceDetected;
                }
            }

            return LocationTeachStatus.FrameNotFound;
        }

        /// <summary>
        /// Should return only the frame and locations that are using the specified frame.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public GplProjectData[] GetRelatedProjectData(FrameData frame)
        {
            var relatedFrames = GetRelatedFrames(frame);

            // Lowercased so that the Contains test below matches location references regardless of
            // case.
            var relatedFrameNames = relatedFrames.Select(f => f.ReferenceName.ToLower()).ToArray();

            // Only locations that have a reference frame can match. Locations referring to frames
            // outside this subtree are left out.
            var locationsUsingFrames = projectData.OfType<LocationData>()
                .Where(l => !String.IsNullOrEmpty(l.RefFrame) && relatedFrameNames.Contains(l.RefFrame.ToLower()))
                .ToList();

            // Frames come first, in the breadth-first order of GetRelatedFrames with the given
            // frame leading. Matching locations follow in project order.
            var returnData = new List<GplProjectData>();
            returnData.AddRange(relatedFrames);
            returnData.AddRange(locationsUsingFrames);
            return returnData.ToArray();
        }

        /// <summary>
        /// Takes data stored as relative to ref frames and updates the cartesian position with respect to the parent.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="newPosition"></param>
        public LocationTeachStatus UpdatePosition(LocationData location, GplTransform newPosition)
        {
            // Writes into the location passed in. On FrameNotFound or CircularReferenceDetected,
            // the location is left untouched.
            if (String.IsNullOrEmpty(location.RefFrame))
            {
                location.CartesianLocation = newPosition;
                return LocationTeachStatus.Success;
            }

            var chainFrames = new List<FrameData>();
            var projectFrames = projectData.OfType<FrameData>().ToArray();

            var refOffsetCumulative = GplTransform.Identity;
            var foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, location.RefFrame, true) == 0);

            while (foundFrame != null)
            {
                chainFrames.Add(foundFrame);

                refOffsetCumulative = foundFrame.Offset * refOffsetCumulative;
                if (String.IsNullOrEmpty(foundFrame.RefFrame))
                {
                    // Counterpart of ResolvePosition. The new position is brought back into the
                    // location's frame by the unary minus of the same chain product that
                    // ResolvePosition applies.
                    location.CartesianLocation = -refOffsetCumulative * newPosition;
                    return LocationTeachStatus.Success;
                }
                else
                {
                    foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, foundFrame.RefFrame, true) == 0);
                }

                if (chainFrames.Contains(foundFrame))
                {
                    return LocationTeachStatus.CircularReferenceDetected;
                }
            }

            return LocationTeachStatus.FrameNotFound;
        }

        /// <param name="frameData"></param>
        /// <param name="newPosition"></param>
        public LocationTeachStatus UpdatePosition(FrameData frameData, GplTransform newPosition)
        {
            // The new offset is computed relative to the frame's parent. The frame is changed only
            // when that computation succeeds.
            var status = CalculatePosition(frameData, newPosition, out var relativePosition);
            // Differences within the 0.001 tolerances given to IsEqual leave Offset untouched, so
            // teaching the same pose again does not rewrite the frame.
            if (status == LocationTeachStatus.Success && !GplTransform.IsEqual(frameData.Offset, relativePosition, 0.001, 0.001))
            {
                frameData.Offset = relativePosition;
            }
            return status;
        }

        /// <summary>
        /// Given a dependent frame and a target position, within the referencing frame, calculates the 
        /// relative position to allow for a proper resolution of the target position.
        /// </summary>
        /// <param name="frameData"></param>
        /// <param name="newPosition"></param>
        public LocationTeachStatus CalculatePosition(FrameData frameData, GplTransform newPosition, out GplTransform relativePosition)
        {
            relativePosition = null;

            // The walk starts at this frame's parent, not at the frame itself, because the result
            // becomes this frame's own offset. A frame with no parent simply takes newPosition.
            if (String.IsNullOrEmpty(frameData.RefFrame))
            {
                relativePosition = newPosition;
                return LocationTeachStatus.Success;
            }

            var chainFrames = new List<FrameData>();
            var projectFrames = projectData.OfType<FrameData>().ToArray();

            var refOffsetCumulative = GplTransform.Identity;
            var foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, frameData.RefFrame, true) == 0);

            while (foundFrame != null)
            {
                chainFrames.Add(foundFrame);

                refOffsetCumulative = foundFrame.Offset * refOffsetCumulative;
                if (String.IsNullOrEmpty(foundFrame.RefFrame))
                {
                    relativePosition = -refOffsetCumulative * newPosition;
                    return LocationTeachStatus.Success;
                }
                else
                {
                    foundFrame = projectFrames.FirstOrDefault(f => String.Compare(f.ReferenceName, foundFrame.RefFrame, true) == 0);
                }

                if (chainFrames.Contains(foundFrame))
                {
                    return LocationTeachStatus.CircularReferenceDetected;
                }
            }

            return LocationTeachStatus.FrameNotFound;
        }

        /// <summary>
        /// Resolves the position and the pallet slot offsets of the specified frame.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="resolvedPosition"></param>
        /// <param name="slotOffsets"></param>
        /// <returns></returns>
        public LocationTeachStatus ResolvePosition(FrameData frame, out GplTransform resolvedPosition, out GplTransform[] slotOffsets)
        {
            // A temporary identity location that refers to this frame reuses the location chain
            // walk. The result is therefore this frame's origin, carried through the frame and all
            // of its parents.
            var locationData = new LocationData("temp");
            locationData.CartesianLocation = GplTransform.Identity;
            locationData.Type = LocationType.Cartesian;
            locationData.RefFrame = frame.ReferenceName;

            var status = ResolvePosition(locationData, out resolvedPosition);

            if (status == LocationTeachStatus.Success && frame.FrameType == FrameType.PalletFrame)
            {
                List<GplTransform> calcOffsets = new List<GplTransform>();
                // The loops nest row, column, layer, so a slot's array index is
                // row*(columns*layers) + column*layers + layer. This is the same split as
                // Row_Column_Layer in ConvertToRowColumnLayer. With 2 rows, 3 columns and 4 layers
                // there are 24 offsets, and slot (1,2,3) sits at index 23.
                for (int row = 0; row < frame.PalletMaxRows; row++)
                {
                    for (int col = 0; col < frame.PalletMaxColumns; col++)
                    {
                        for (int lay = 0; lay < frame.PalletMaxLayers; lay++)
                        {
                            // Offsets are plain x, y, z translations from the pitches and are not
                            // multiplied by resolvedPosition. A zero count in any dimension gives
                            // an empty array.
                            GplTransform calcOffset = new GplTransform(row * frame.PalletPitchRow, col * frame.PalletPitchColumn, lay * frame.PalletPitchLayer);
                            calcOffsets.Add(calcOffset);
                        }
                    }
                }

                slotOffsets = calcOffsets.ToArray();
            }
            else
            {
                // Non-pallet frames and failed resolution both return an empty array, never null.
                slotOffsets = new GplTransform[0] { };
            }

            return status;
        }

        /// <summary>
        /// Resolves the position of the spacified index of a pallet frame.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="slotIndex"></param>
        /// <param name="resolvedPosition"></param>
        /// <returns></returns>
        public LocationTeachStatus ResolvePosition(FrameData frame, int slotIndex, out GplTransform resolvedPosition)
        {
            resolvedPosition = null;

            // Any conversion failure, including a frame that is not a pallet, is reported as
            // FrameNotFound.
            if (!ConvertToRowColumnLayer(frame, slotIndex, out int row, out int column, out int layer))
            {
                return LocationTeachStatus.FrameNotFound;
            }

            var x = frame.PalletPitchRow * row;
            var y = frame.PalletPitchColumn * column;
            var z = frame.PalletPitchLayer * layer;
            // The slot translation becomes the location's own position inside the pallet frame.
            // The result is the chain product with this translation multiplied in on the right.
            var transform = new GplTransform(x, y, z);
            var locationData = new LocationData("temp");
            locationData.CartesianLocation = transform;
            locationData.Type = LocationType.Cartesian;
            locationData.RefFrame = frame.ReferenceName;

            return ResolvePosition(locationData, out resolvedPosition);
        }

        /// <summary>
        /// Splits a linear slot index into row, column and layer according to PalletOrder. The
        /// first name in the order changes slowest and the last changes fastest.
        /// </summary>
        private bool ConvertToRowColumnLayer(FrameData frame, int slotIndex, out int row, out int column, out int layer)
        {
            // -1 marks an unset part. For an order not handled by the switch, all three stay at -1
            // and the method returns false.
            row = -1;
            column = -1;
            layer = -1;
            if (frame.FrameType != FrameType.PalletFrame)
            {
                return false;
            }

            int maxRows = frame.PalletMaxRows;
            int maxColumns = frame.PalletMaxColumns;
            int maxLayers = frame.PalletMaxLayers;
            var palletOrder = frame.PalletOrder;
            // slotIndex is not checked against the pallet size, so an index past the last slot
            // gives a slowest part beyond its maximum. A zero count used as a divisor throws
            // DivideByZeroException.
            switch (palletOrder)
            {
                case FramePalletOrder.Row_Column_Layer:
                    {
                        // Example with 3 columns, 4 layers and slot 17: 17/12 gives row 1 with
                        // remainder 5, then 5/4 gives column 1 and 5%4 gives layer 1.
                        int palletSize = maxColumns * maxLayers;
                        row = slotIndex / palletSize;
                        int layerIndex = slotIndex % palletSize;
                        column = layerIndex / maxLayers;
                        layer = layerIndex % maxLayers;
                        break;
                    }

                case FramePalletOrder.Row_Layer_Column:
                    {
                        int columnSize = maxLayers * maxColumns;
                        row = slotIndex / columnSize;
                        int layerIndex = slotIndex % columnSize;
                        layer = layerIndex / maxColumns;
                        column = layerIndex % maxColumns;
                        break;
                    }

                case FramePalletOrder.Column_Row_Layer:
                    {
                        int palletSize = maxRows * maxLayers;
                        column = slotIndex / palletSize;
                        int layerIndex = slotIndex % palletSize;
                        row = layerIndex / maxLayers;
                        layer = layerIndex % maxLayers;
                        break;
                    }

                case FramePalletOrder.Column_Layer_Row:
                    {
                        int palletSize = maxLayers * maxRows;
                        column = slotIndex / palletSize;
                        int layerIndex = slotIndex % palletSize;
                        layer = layerIndex / maxRows;
                        row = layerIndex % maxRows;
                        break;
                    }

                case FramePalletOrder.Layer_Row_Column:
                    {
                        int palletSize = maxRows * maxColumns;
                        layer = slotIndex / palletSize;
                        int layerIndex = slotIndex % palletSize;
                        row = layerIndex / maxColumns;
                        column = layerIndex % maxColumns;
                        break;
                    }
                case FramePalletOrder.Layer_Column_Row:
                    {
                        int palletSize = maxColumns * maxRows;
                        layer = slotIndex / palletSize;
                        int layerIndex = slotIndex % palletSize;
                        column = layerIndex / maxRows;
                        row = layerIndex % maxRows;
                        break;
                    }
            }

            return row != -1 && column != -1 && layer != -1;
        }

        /// <summary>
        /// Breadth-first search for the given frame plus every frame that refers to it, directly or
        /// through other frames. The given frame always comes first.
        /// </summary>
        private FrameData[] GetRelatedFrames(FrameData frame)
        {
            var list = new List<FrameData>();
            var queue = new Queue<FrameData>();
            queue.Enqueue(frame);

            while (queue.Any())
            {
                var current = queue.Dequeue();
                list.Add(current);
                // Children are looked up only for frames with a non-empty Name. A nameless frame
                // stays in the result, but its dependents are not added.
                if (!String.IsNullOrEmpty(current.Name))
                {
                    // Children are matched by their RefFrame against the current ReferenceName,
                    // ignoring case. Frames already in the result are skipped, so a reference loop
                    // ends once every frame in it has been listed.
                    foreach (var f in projectData.OfType<FrameData>().Where(f => String.Compare(f.RefFrame, current.ReferenceName, true) == 0).Where(f => !list.Contains(f)).ToArray())
                    {
                        queue.Enqueue(f);
                    }
                }
            }

            return list.ToArray();
        }


    }
}
