/*
 * Records the voxel array indices that join a mech body part to the model and tests groups of
 * points and the current frame against them. ContainsAnyPoint turns each point into an array index
 * through the frame and checks it against a lookup of the stored indices.
 */
using PicaVoxel;
using System.Collections.Generic;

[System.Serializable]
public class BodyPartConnection
{
    public MechBodyPart BodyPart;
    public List<int> ConnectionArrayPositions;
    bool _hasBeenSevered;
    /// <summary>
    /// Built on the first ContainsAnyPoint call and never rebuilt, so later edits to
    /// ConnectionArrayPositions are not seen there.
    /// </summary>
    Dictionary<int, bool> _positionDictionary;

    public bool HasBeenSevered()
    {
        return _hasBeenSevered;
    }

    public void MarkSevered()
    {
        _hasBeenSevered = true;
    }

    public bool ContainsAnyPoint(List<PicaVoxelPoint> connectedGroup, Frame currentFrame)
    {
        if (_positionDictionary == null)
        {
            _positionDictionary = new Dictionary<int, bool>();
            for (int index = 0; index < ConnectionArrayPositions.Count; index++)
            {
                _positionDictionary[ConnectionArrayPositions[index]] = true;
            }
        }

        // Returns at the first match; an empty group gives false.
        for(int index = 0; index < connectedGroup.Count; index++)
        {
            int groupPositionIndex = currentFrame.GetArrayIndex(connectedGroup[index]);
            if (_positionDictionary.ContainsKey(groupPositionIndex))
            {
                return true;
            }
        }

        return false;
    }

    public bool AreAllConnectionPointsDestroyed(Frame currentFrame)
    {
        for(int index = 0; index < ConnectionArrayPositions.Count; index++)
        {
            Voxel connectionVoxel = currentFrame.Voxels[ConnectionArrayPositions[index]];

            // A point counts as destroyed if it is inactive or its Value is 1; with no positions
            // the method returns true.
            if(connectionVoxel.Active && connectionVoxel.Value != 1)
                return false;
        }

        return true;
    }
}

public class BodyPartVoxelGroup
{
    public List<PicaVoxelPoint> Positions;
    public bool HasParentConnection;
    public List<MechBodyPart> ChildPartsInGroup;
}
