/*
 * Makes a voxel volume cuttable as one part of a connected body, and links it to its parent and
 * child parts through recorded connection voxels. TryCutVolume and TryStabVolume sample points
 * along a blade sweep or a stab ray, repaint hit voxels with the hit color and Value 1, spawn
 * particles, and queue the voxels for clearing, which Update does after a delay. Both then call
 * DisconnectSegmentsAfterCut. It splits the voxels around the cut into connected islands and
 * decides which islands have lost their route to the parent. Those islands are copied into new
 * severed volumes, and any child parts attached to them are reparented. The connection lists that
 * drive these decisions are built by populateBodyPartConnectionLists, which registers matching
 * voxel indexes on both this part and its parent.
 */
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;


/// <summary>
/// Holds the state for one part: voxels waiting to be cleared, a cut counter that is copied into
/// severed pieces, and connection lists that point both up to the parent and down to the children.
/// </summary>
public class MechBodyPart : MonoBehaviour
{
    /// <summary>
    /// Copied into the GarbageTarget.SortingBodyPartType of chunks severed from this part.
    /// </summary>
    public MechBodyPartType PartType;

    /// <summary>
    /// Raised first thing in DisconnectSegmentsAfterCut with the attack ID, impact direction and
    /// damage origin, which may be null.
    /// </summary>
    public event System.Action<int, Vector3, Character> BodyPartDamaged;

    /// <summary>
    /// Keyed by GetDictionaryKey. It serves two purposes: HasDestroyedVoxel uses it to skip voxels
    /// already hit, and Update uses it as the batch of voxels to clear.
    /// </summary>
    private Dictionary<int, PicaVoxelPoint> _voxelsToDestroy;
    /// <summary>
    /// -1 means no pending deadline. Each voxel queued by DestroyVoxelAfterWait pushes the deadline
    /// forward, so the whole batch clears together VoxelCutDuration after the latest hit.
    /// </summary>
    private float _timeToDestroyVoxels = -1f;
    private Volume _volume;

    /// <summary>
    /// Incremented by each successful TryCutVolume but not by stabs. It is passed to
    /// CreateVolumeCopy and copied onto detached child parts.
    /// </summary>
    private int _numTimesCut;

    public bool CanBeDamaged = true;
    public bool CanBeDamagedByEnvironment = true;

    /// <summary>
    /// When set, populateBodyPartConnectionLists keeps only the parent connection voxels in the
    /// highest Y layer that has any.
    /// </summary>
    public bool OnlyConnectTopYToParent;

    // Note: used when creating levels in the editor.
    public Volume ConnectedParentOverride;

    /// <summary>
    /// Assigned by addParentConnectionIfPresent. DisconnectSegmentsAfterCut reads it to tell
    /// whether this part still hangs from its parent.
    /// </summary>
    public MechBodyPart ParentBodyPart;
    /// <summary>
    /// Each entry pairs a child part with flat array indexes in this part's frame where that child
    /// touches it. An entry stays in the list after MarkSevered and reports HasBeenSevered instead.
    /// </summary>
    public List<BodyPartConnection> _childConnections;
    /// <summary>
    /// Flat array indexes, in this part's frame, of voxels that touch the parent. They are compared
    /// against Frame.GetArrayIndex results.
    /// </summary>
    public List<int> _parentConnectionArrayPositions;

    /// <summary>
    /// Awake runs before Start and Update, so the dictionary and cached volume exist before any cut
    /// or clear is attempted.
    /// </summary>
    private void Awake()
    {
        _voxelsToDestroy = new Dictionary<int, PicaVoxelPoint>();
        _volume = GetComponent<Volume>();
    }

    private void Start()
    {
        // Debug view that overwrites seam voxels: child connections become red, then parent
        // connections become green, so an index in both lists ends up green. The chunk update
        // makes the new colors visible.
        if (Singleton<DebugManager>.Instance != null && Singleton<DebugManager>.Instance.ShowBodyPartSeams)
        {
            Frame frame = GetComponent<Volume>().GetCurrentFrame();

            for (int i = 0; i < _childConnections.Count; i++)
            {
                for (int j = 0; j < _childConnections[i].ConnectionArrayPositions.Count; j++)
                {
                    int arrayPosition = _childConnections[i].ConnectionArrayPositions[j];

                    frame.Voxels[arrayPosition] = new Voxel
                    {
                        State = VoxelState.Active,
                        Color = Color.red
                    };
                }
            }

            for (int i = 0; i < _parentConnectionArrayPositions.Count; i++)
            {
                frame.Voxels[_parentConnectionArrayPositions[i]] = new Voxel
                {
                    State = VoxelState.Active,
                    Color = Color.green
                };
            }

            frame.UpdateAllChunksNextFrame();
        }
    }

    public void SetNumTimesCut(int value)
    {
        _numTimesCut = value;
    }

    public int GetNumTimesCut()
    {
        return _numTimesCut;
    }

    public bool HasDestroyedVoxel(PicaVoxelPoint picaVoxelPoint)
    {
        // Looks up the packed key, not the point itself, so two points with equal coordinates
        // match.
        int key = GetDictionaryKey(picaVoxelPoint);
        return _voxelsToDestroy.ContainsKey(key);
    }

    public void DestroyVoxelAfterWait(PicaVoxelPoint picaVoxelPoint)
    {
        int key = GetDictionaryKey(picaVoxelPoint);
        // Re-adding the same voxel overwrites its entry, but it still resets the timer.
        _voxelsToDestroy[key] = picaVoxelPoint;
        _timeToDestroyVoxels = Time.time + Singleton<AttackManager>.Instance.VoxelCutDuration;
    }

    /// <summary>
    /// Packs three coordinates into one int. For example, (2, 3, 4) becomes 2,003,004. Keys stay
    /// distinct only while Y and Z are between 0 and 999.
    /// </summary>
    int GetDictionaryKey(PicaVoxelPoint picaVoxelPoint)
    {
        // this assumes < 1000 voxels in space in each dimension...
        return picaVoxelPoint.X * 1000 * 1000 + picaVoxelPoint.Y * 1000 + picaVoxelPoint.Z;
    }

    private void Update()
    {
        // Voxels stay active, with the hit color and Value 1, until this deadline passes. The cut
        // and stab loops skip them during that time.
        if (_voxelsToDestroy.Count > 0 && Time.time > _timeToDestroyVoxels)
        {
            Frame frame = GetComponent<Volume>().GetCurrentFrame();

            foreach (PicaVoxelPoint voxelToDestroy in _voxelsToDestroy.Values)
            {
                frame.SetVoxelStateAtArrayPosition(voxelToDestroy, VoxelState.Cleared);
                // Marks the voxel's chunk dirty so its mesh is rebuilt without the cleared voxel.
                frame.SetChunkAtVoxelPositionDirty(voxelToDestroy.X, voxelToDestroy.Y, voxelToDestroy.Z);
            }

            // Resetting the deadline together with clearing the dictionary lets the next cut start
            // a fresh batch.
            _timeToDestroyVoxels = -1f;
            _voxelsToDestroy.Clear();
        }
    }

    /// <summary>
    /// Splits this part after voxels are cut. It finds the islands next to the cut and tags each
    /// one with whether it touches the parent seam and which children it carries. It then detaches
    /// islands according to the rules below, detaches children whose seam voxels are all gone, and
    /// reports the newly loose parts to the owning Character.
    /// </summary>
    public void DisconnectSegmentsAfterCut(List<PicaVoxelPoint> pointsCut, int attackID, Vector3 impactDirection,
        bool knockbackOnImpact = true, Character damageOrigin = null)
    {
        List<MechBodyPart> newlyDisconnectedBodyParts = new List<MechBodyPart>();

        // Null when nothing has subscribed. Raising a null event would throw.
        if (BodyPartDamaged != null)
        {
            BodyPartDamaged(attackID, impactDirection, damageOrigin);
        }

        Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

        // Determine if any voxels around the borders we've cut are no longer connected to the rest of the body part.
        VoxelIslandDetector islandDetector = new VoxelIslandDetector();
        islandDetector.Setup(currentFrame);

        islandDetector.PopulateConnectedGroupsAround(pointsCut, -1);
        // Each inner list is one connected island of voxel positions in this part's frame.
        List<List<PicaVoxelPoint>> connectedGroups = islandDetector.GetConnectedGroups();

        List<BodyPartVoxelGroup> bodyPartVoxelGroupsCut = new List<BodyPartVoxelGroup>();

        for (int i = 0; i < connectedGroups.Count; i++)
        {
            BodyPartVoxelGroup currentPartGroup = new BodyPartVoxelGroup();
            currentPartGroup.Positions = connectedGroups[i];
            // True when any voxel of the island is one of this part's parent seam voxels.
            currentPartGroup.HasParentConnection = ContainsParentConnection(currentPartGroup.Positions);
            currentPartGroup.ChildPartsInGroup = new List<MechBodyPart>();

            for (int j = 0; j < _childConnections.Count; j++)
            {
                // A child belongs to an island when that child connection reports any of its seam
                // points inside the island.
                if (_childConnections[j].ContainsAnyPoint(currentPartGroup.Positions, currentFrame))
                {
                    currentPartGroup.ChildPartsInGroup.Add(_childConnections[j].BodyPart);
                }
            }

            bodyPartVoxelGroupsCut.Add(currentPartGroup);
        }

        // remove floating child body parts, which are body parts that appear in a group
        // with a parent connection, but also appear in groups with no relation to us. For example,
        // we cut in half between the pectorals and chest plate. both groups show an arm, but
        // we know the chest plate is now gone, so it's actually a floating arm that needs to come off
        for (int i = 0; i < bodyPartVoxelGroupsCut.Count; i++)
        {
            // Only islands with no parent seam but with children are pruned. Any child also listed
            // in a parent-connected island is removed from this island's list, so it will not be
            // carried away with this island.
            if (bodyPartVoxelGroupsCut[i].HasParentConnection) continue;
            if (bodyPartVoxelGroupsCut[i].ChildPartsInGroup.Count == 0) continue;

            List<MechBodyPart> matches = new List<MechBodyPart>();

            for (int j = 0; j < bodyPartVoxelGroupsCut[i].ChildPartsInGroup.Count; j++)
            {
                MechBodyPart childPart = bodyPartVoxelGroupsCut[i].ChildPartsInGroup[j];

                for (int k = 0; k < bodyPartVoxelGroupsCut.Count; k++)
                {
                    if (i == k) continue;

                    if (bodyPartVoxelGroupsCut[k].HasParentConnection &&
                        bodyPartVoxelGroupsCut[k].ChildPartsInGroup.Contains(childPart))
                    {
                        matches.Add(childPart);
                        break;
                    }
                }
            }

            for (int j = 0; j < matches.Count; j++)
            {
                bodyPartVoxelGroupsCut[i].ChildPartsInGroup.Remove(matches[j]);
            }
        }

        // Second pass, which decides the fate of each island without a parent seam. Groups are
        // detached in place, but they stay in the list, so later iterations still see them.
        for (int i = 0; i < bodyPartVoxelGroupsCut.Count; i++)
        {
            BodyPartVoxelGroup currentGroup = bodyPartVoxelGroupsCut[i];

            // only consider groups with no parent connection.
            if (currentGroup.HasParentConnection) continue;

            // we (this body part) could still be connected to our parent if we cut off everything but our one parent connection
            if (ParentBodyPart != null && ParentBodyPart.HasConnectionToChildBodyPart(this) && bodyPartVoxelGroupsCut.Count == 1)
            {
                CreateFreeChunkFromGroup(currentGroup, newlyDisconnectedBodyParts, impactDirection);
            }
            else if (currentGroup.ChildPartsInGroup.Count == 0)
            {
                // don't mess with one group situations where we don't have a parent config
                bool otherGroupsInvalid = false;

                for (int j = 0; j < bodyPartVoxelGroupsCut.Count; j++)
                {
                    if (bodyPartVoxelGroupsCut[j] == currentGroup) continue;

                    if (bodyPartVoxelGroupsCut[j].HasParentConnection ||
                        bodyPartVoxelGroupsCut[j].ChildPartsInGroup.Count > 0)
                    {
                        otherGroupsInvalid = true;
                    }
                }

                // The island is detached if any other island has a parent seam or children, or if
                // it is not the first island. The first island with no such neighbours is left in
                // place, so a single childless, parentless island is never removed here.
                if (otherGroupsInvalid || i > 0)
                {
                    // this group represents voxels floating in space, because we have no children and no parent connection,
                    // or the above section represents us being content to disconnect ourselves from the parent.
                    CreateFreeChunkFromGroup(currentGroup, newlyDisconnectedBodyParts, impactDirection);
                }
            }
            else
            {
                // if any other group has a parent connection, it means we were cut off from our parent completely. so we need to split ourselves from our parent.
                bool cutOffFromParent = false;
                for (int j = 0; j < bodyPartVoxelGroupsCut.Count; j++)
                {
                    if (bodyPartVoxelGroupsCut[j] != currentGroup && bodyPartVoxelGroupsCut[j].HasParentConnection)
                    {
                        // Another island keeps the parent seam, so this island and its children
                        // are separated from the parent.
                        CreateFreeChunkFromGroup(currentGroup, newlyDisconnectedBodyParts, impactDirection);
                        cutOffFromParent = true;
                        break;
                    }
                }

                if (cutOffFromParent) continue;

                // scenario where we get completely destroyed (no child, no parent): sandwiching us
                // in between two small cuts. if another group has no children and no parents, and somewhere below
                // us is a couple other groups that have children, it means we got destroyed

                // ugly, seems like the outer loop always needs to run at least twice, so just early out here
                // the first time, so that the outer loop always gets two chances
                bool otherGroupHasNoChildren = false;

                for (int j = 0; j < bodyPartVoxelGroupsCut.Count; j++)
                {
                    if (bodyPartVoxelGroupsCut[j] != currentGroup && bodyPartVoxelGroupsCut[j].ChildPartsInGroup.Count == 0)
                    {
                        otherGroupHasNoChildren = true;
                    }
                }

                // If any other island has no children, this island is left alone.
                if (otherGroupHasNoChildren) continue;

                // Otherwise the smaller of two child-bearing islands is detached. For example,
                // with islands of 40 and 300 voxels, only the 40-voxel one goes; when the
                // 300-voxel one is checked, 300 < 40 is false.
                for (int j = 0; j < bodyPartVoxelGroupsCut.Count; j++)
                {
                    if (bodyPartVoxelGroupsCut[j] != currentGroup && bodyPartVoxelGroupsCut[j].ChildPartsInGroup.Count > 0 && currentGroup.Positions.Count < bodyPartVoxelGroupsCut[j].Positions.Count)
                    {
                        CreateFreeChunkFromGroup(currentGroup, newlyDisconnectedBodyParts, impactDirection);
                        break;
                    }
                }
            }
        }

        // handle child body parts that didn't prentend to have a group up above
        for (int i = 0; i < _childConnections.Count; i++)
        {
            // Severing through DetachChildBodyParts marks the connection, so the same child is not
            // detached again on later cuts.
            if (!_childConnections[i].HasBeenSevered() && _childConnections[i].AreAllConnectionPointsDestroyed(currentFrame))
            {
                GameObject newParentObject = new GameObject();
                newParentObject.name = "SeveredBodyPartChildConnections";
                // A new rigid body root under the level's world root, flagged ready to collect,
                // receives the child and everything hanging from it.
                newParentObject.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
                newParentObject.AddComponent<Rigidbody>();
                GarbageTarget garbageTarget = newParentObject.AddComponent<GarbageTarget>();
                garbageTarget.State = GarbageState.ReadyToCollect;
                garbageTarget.SortingBodyPartType = _childConnections[i].BodyPart.PartType;

                newParentObject.transform.position = transform.position;

                Transform volumePartParent = newParentObject.transform;
                List<MechBodyPart> addChildBodyParts = DetachChildBodyParts(volumePartParent, new List<MechBodyPart>{_childConnections[i].BodyPart});
                newlyDisconnectedBodyParts.Add(_childConnections[i].BodyPart);
                // The list collects the child itself plus the descendants returned by
                // DetachChildBodyParts.
                newlyDisconnectedBodyParts.AddRange(addChildBodyParts);
            }
        }

        Character damagedCharacter = transform.GetComponentInParent<Character>();

        // The owner is notified only while alive. The call passes the loose parts and the
        // knockback flag through.
        if (damagedCharacter != null && damagedCharacter.IsAlive())
        {
            damagedCharacter.OnBodyPartsDamaged(this, newlyDisconnectedBodyParts, impactDirection, attackID,
                knockbackOnImpact, damageOrigin);
        }
    }

    /// <summary>
    /// Moves one island into a separate volume. Each voxel is copied and then cleared in this
    /// frame, and the copies go to SeveredVolumeGenerator.CreateVolumeCopy along with the impact
    /// direction and cut count. The returned transform is expected to carry a GarbageTarget. Child
    /// parts listed on the island are reparented under it, and they and their descendants are
    /// appended to the caller's list.
    /// </summary>
    public void CreateFreeChunkFromGroup(BodyPartVoxelGroup currentGroup, List<MechBodyPart> addMatchesToBodyPartList, Vector3 impactDirection)
    {
        // The island's direct children are added before detaching; their descendants follow at the
        // end of the method.
        addMatchesToBodyPartList.AddRange(currentGroup.ChildPartsInGroup);

        // can't modify collections while we're iterating them, so make the complete list of voxels and then
        // remove from the original volume.
        List<VoxelAtPosition> newChunkVoxels = new List<VoxelAtPosition>();

        Volume originalVolume = GetComponent<Volume>();
        Frame currentFrame = originalVolume.GetCurrentFrame();
        List<PicaVoxelPoint> currentGroupPositions = currentGroup.Positions;

        for (int j = 0; j < currentGroupPositions.Count; j++)
        {
            // Each position must map to a voxel in the frame, or reading .Value throws.
            Voxel foundVoxel = currentFrame.GetVoxelAtArrayPosition(currentGroupPositions[j]).Value;

            Voxel newVoxel = new Voxel
            {
                Color = foundVoxel.Color,
                State = foundVoxel.State,
                Value = foundVoxel.Value
            };

            newChunkVoxels.Add(new VoxelAtPosition
            {
                ArrayPosition = currentGroupPositions[j],
                Voxel = newVoxel
            });

            // The copy above is taken before this clear, so it keeps the original color, state and
            // value.
            currentFrame.SetVoxelStateAtArrayPosition(currentGroupPositions[j], VoxelState.Cleared);
        }

        Transform volumePartParent =
            Singleton<SeveredVolumeGenerator>.Instance.CreateVolumeCopy(originalVolume, newChunkVoxels, impactDirection, _numTimesCut);
        // Tags the new piece with this part's type, not the type of any child it carries.
        volumePartParent.GetComponent<GarbageTarget>().SortingBodyPartType = PartType;

        if (currentGroup.ChildPartsInGroup.Count > 0)
        {
            List<MechBodyPart> addChildBodyParts = DetachChildBodyParts(volumePartParent, currentGroup.ChildPartsInGroup);
            addMatchesToBodyPartList.AddRange(addChildBodyParts);
        }
    }

    /// <summary>
    /// Gathers every descendant of the requested parts through their child connections. It then
    /// walks this part's siblings and moves any transform that matches, or that contains a match,
    /// under newParent. It requires transform.parent to be set. It returns only the descendants,
    /// not the requested parts themselves.
    /// </summary>
    public List<MechBodyPart> DetachChildBodyParts(Transform newParent, List<MechBodyPart> childPartsToDetach)
    {
        List<MechBodyPart> childrenOfDetachedParts = new List<MechBodyPart>();

        for (int i = 0; i < childPartsToDetach.Count; i++)
        {
            childPartsToDetach[i].addChildrenRecursivelyToList(childrenOfDetachedParts);
        }

        // Iterates backwards because reparenting a sibling removes it from transform.parent and
        // shifts the indexes of the ones after it.
        for (int i = transform.parent.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.parent.GetChild(i);

            if (child != transform)
            {
                moveMatchingChildBodyParts(child, newParent, childPartsToDetach, childrenOfDetachedParts);
            }
        }

        return childrenOfDetachedParts;
    }

    /// <summary>
    /// Depth-first walk over the connection graph. It includes severed connections and may add a
    /// part twice if it is reachable by two paths. A cycle in the connections would recurse without
    /// end.
    /// </summary>
    private void addChildrenRecursivelyToList(List<MechBodyPart> childList)
    {
        for (int i = 0; i < _childConnections.Count; i++)
        {
            childList.Add(_childConnections[i].BodyPart);
            _childConnections[i].BodyPart.addChildrenRecursivelyToList(childList);
        }
    }

    /// <summary>
    /// A transform whose MechBodyPart is in either list is moved, keeping its world pose. A
    /// transform without a MechBodyPart but with a matching descendant gets an empty GameObject
    /// created under the new parent. In both cases the children are then visited against that new
    /// parent. A body part that matches neither list is not descended into.
    /// </summary>
    private void moveMatchingChildBodyParts(Transform targetTransform, Transform addToParent, List<MechBodyPart> childPartsToDetach, List<MechBodyPart> childrenOfDetachedParts)
    {
        Transform newTransformParent = null;
        MechBodyPart targetBodyPart = targetTransform.GetComponent<MechBodyPart>();

        if (targetBodyPart != null)
        {
            bool matches = childPartsToDetach.Contains(targetBodyPart);
            bool partOfChildren = childrenOfDetachedParts.Contains(targetBodyPart);

            if (matches || partOfChildren)
            {
                // Passing true keeps the world position and rotation, so the part does not jump
                // when its parent changes.
                targetTransform.SetParent(addToParent, true);
                newTransformParent = targetTransform;

                Volume volume = targetBodyPart.GetComponent<Volume>();

                // disable any more collisions with this part. we will not modify the contents of this part
                // from now on.
                volume.CollisionTrigger = false;

                // on top of that, we are likely to be attached to something moving very quickly, so we need to fix collisions.
                volume.ChangeCollisionMode(CollisionMode.MeshColliderConvex);

                if (matches)
                {
                    // Only directly requested parts sever from their parent. Descendants keep
                    // their links, since their parents move along with them.
                    targetBodyPart.SeverConnectionWithParent();
                }

                // Pieces cut from this part carry the same cut count as the part itself.
                targetBodyPart._numTimesCut = _numTimesCut;
            }
        }
        else
        {
            if (childrenContainBodyPart(targetTransform, childPartsToDetach, childrenOfDetachedParts))
            {
                GameObject newParent = new GameObject();
                newParent.transform.SetParent(addToParent, false);

                newTransformParent = newParent.transform;
            }
        }

        if (newTransformParent != null)
        {
            // Snapshots the children first, because moving one during the loop would change
            // childCount and the indexes.
            List <Transform> childrenCopy = new List<Transform>();

            for (int i = 0; i < targetTransform.childCount; i++)
            {
                childrenCopy.Add(targetTransform.GetChild(i));
            }

            for (int i = 0; i < childrenCopy.Count; i++)
            {
                moveMatchingChildBodyParts(childrenCopy[i], newTransformParent, childPartsToDetach, childrenOfDetachedParts);
            }
        }
    }

    /// <summary>
    /// Requires ParentBodyPart to be set; a part with no parent would throw here.
    /// </summary>
    public void SeverConnectionWithParent()
    {
        ParentBodyPart.MarkChildConnectionSevered(this);
    }

    /// <summary>
    /// Uses the first connection to that child. It returns false when the child is not listed at
    /// all, and otherwise true while that connection is not severed.
    /// </summary>
    public bool HasConnectionToChildBodyPart(MechBodyPart childBodyPart)
    {
        for (int i = 0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                return _childConnections[i].HasBeenSevered() == false;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first matching connection is marked. An unknown child is ignored.
    /// </summary>
    public void MarkChildConnectionSevered(MechBodyPart childBodyPart)
    {
        for (int i = 0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                _childConnections[i].MarkSevered();
                return;
            }
        }
    }

    /// <summary>
    /// Depth-first search of the transform's subtree, including the transform itself, for a
    /// MechBodyPart in either list.
    /// </summary>
    private bool childrenContainBodyPart(Transform targetTransform, List<MechBodyPart> bodyPartsToCheck1, List<MechBodyPart> bodyPartsToCheck2)
    {
        MechBodyPart targetBodyPart = targetTransform.GetComponent<MechBodyPart>();

        if (targetBodyPart != null)
        {
            if (bodyPartsToCheck1.Contains(targetBodyPart) || bodyPartsToCheck2.Contains(targetBodyPart))
            {
                return true;
            }
        }

        for (int i = 0; i < targetTransform.childCount; i++)
        {
            if (childrenContainBodyPart(targetTransform.GetChild(i), bodyPartsToCheck1, bodyPartsToCheck2))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Converts each point to a flat index and does a linear search of the seam list. It stops at
    /// the first hit and returns false for an empty input.
    /// </summary>
    public bool ContainsParentConnection(List<PicaVoxelPoint> arrayPositions)
    {
        Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

        for (int i = 0; i < arrayPositions.Count; i++)
        {
            int arrayIndex = currentFrame.GetArrayIndex(arrayPositions[i]);

            if (_parentConnectionArrayPositions.Contains(arrayIndex))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks through this part's siblings and their subtrees for any MechBodyPart, skipping this
    /// transform. GetComponentInChildren also checks the sibling itself, and by default it ignores
    /// inactive objects.
    /// </summary>
    public bool HasBodyPartsInChildren()
    {
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            Transform child = transform.parent.GetChild(i);

            if (child != transform)
            {
                if (child.GetComponentInChildren<MechBodyPart>() != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool AreAllChildConnectionsDestroyed()
    {
        // A part with no child connections reports false, not true.
        if (_childConnections.Count == 0) return false;

        Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

        for (int i = 0; i < _childConnections.Count; i++)
        {
            for (int j = 0; j < _childConnections[i].ConnectionArrayPositions.Count; j++)
            {
                Voxel voxel = currentFrame.Voxels[_childConnections[i].ConnectionArrayPositions[j]];

                // Value 1 marks a voxel already hit and waiting to be cleared, so it counts as
                // destroyed just like an inactive one.
                if (voxel.Active && voxel.Value != 1)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Models the blade as two edge points, each moving from its last to its new position. It fills
    /// the quad between the two edges with sample points about rayPrecision apart, in frame-local
    /// space. Every unhit active voxel it meets is queued, repainted and collected. It returns true
    /// when at least one voxel was hit.
    /// </summary>
    public bool TryCutVolume(Vector3 lastEdgePosition1, Vector3 lastEdgePosition2, Vector3 newEdgePosition1,
        Vector3 newEdgePosition2, int attackID, bool knockbackOnImpact, Character damageOrigin)
    {
        Frame currentFrame = _volume.GetCurrentFrame();

        float rayPrecision = 0.03f; // rays are evenly placed with roughly this much space between them

        // Sampling in frame-local space keeps the spacing aligned with the voxel grid whatever the
        // part's rotation.
        Vector3 lastEdgeLocal1 = currentFrame.transform.InverseTransformPoint(lastEdgePosition1);
        Vector3 lastEdgeLocal2 = currentFrame.transform.InverseTransformPoint(lastEdgePosition2);
        Vector3 newEdgeLocal1 = currentFrame.transform.InverseTransformPoint(newEdgePosition1);
        Vector3 newEdgeLocal2 = currentFrame.transform.InverseTransformPoint(newEdgePosition2);

        Vector3 edgeVector1 = newEdgeLocal1 - lastEdgeLocal1;
        Vector3 edgeVector2 = newEdgeLocal2 - lastEdgeLocal2;

        // if we haven't moved, don't even bother trying to check for cuts
        if (edgeVector1.magnitude == 0f && edgeVector2.magnitude == 0f)
        {
            return false;
        }

        // The impact direction is the world-space sum of both edges' motion, normalized, so it is
        // biased toward the edge that moved further.
        Vector3 impactDirection = (newEdgePosition1 - lastEdgePosition1 + newEdgePosition2 - lastEdgePosition2).normalized;

        // how farthest edge traveled (could be edge 1 or edge 2, whichever traveled a longer distance).
        float largerEdgeMovement = Mathf.Max(edgeVector1.magnitude, edgeVector2.magnitude);

        bool didCut = false;

        List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();
        
        // What is the minimum number of rays to ensure the edges are be at most rayPrecision units apart?
        int numRaysBetweenEdges = Mathf.CeilToInt(largerEdgeMovement / rayPrecision);

        // The world position of the grid's middle voxel. Particles are pushed away from it.
        Vector3 volumeWorldCenter = currentFrame.GetVoxelWorldPosition(currentFrame.XSize/2, currentFrame.YSize/2, currentFrame.ZSize/2);

        // iterate across the set of rays through 3D space, checking if voxels are encountered
        // along the way.
        for (int i = 0; i <= numRaysBetweenEdges; i++)
        {
            // numRaysBetweenEdges is at least 1 here, since at least one edge moved. For example,
            // a largest move of 0.1 gives ceil(3.33) = 4, which yields rows at progress 0, 0.25,
            // 0.5, 0.75 and 1.
            float progressAlongEdge = (float) i / numRaysBetweenEdges;

            Vector3 edgePoint1 = new Vector3()
            {
                x = lastEdgeLocal1.x + (edgeVector1.x * progressAlongEdge),
                y = lastEdgeLocal1.y + (edgeVector1.y * progressAlongEdge),
                z = lastEdgeLocal1.z + (edgeVector1.z * progressAlongEdge)
            };

            Vector3 edgePoint2 = new Vector3()
            {
                x = lastEdgeLocal2.x + (edgeVector2.x * progressAlongEdge),
                y = lastEdgeLocal2.y + (edgeVector2.y * progressAlongEdge),
                z = lastEdgeLocal2.z + (edgeVector2.z * progressAlongEdge)
            };

            Vector3 overallRayMovement = new Vector3()
            {
                x = edgePoint2.x - edgePoint1.x,
                y = edgePoint2.y - edgePoint1.y,
                z = edgePoint2.z - edgePoint1.z
            };

            // What is the minimum number of steps to ensure the edges are be at most rayPrecision units apart?
            // we recalculate this as we progress across the volume in 3D space, because the edges might
            // be much larger than the local intersection of the rays (like if there is a crazy convex loop).
            int numSteps = Mathf.CeilToInt(overallRayMovement.magnitude / rayPrecision);

            for (int j = 0; j <= numSteps; j++)
            {
                float progressAlongIntersections = (float) j / numSteps;

                Vector3 localPoint = new Vector3()
                {
                    x = edgePoint1.x + (overallRayMovement.x * progressAlongIntersections),
                    y = edgePoint1.y + (overallRayMovement.y * progressAlongIntersections),
                    z = edgePoint1.z + (overallRayMovement.z * progressAlongIntersections)
                };

                Voxel? voxel = currentFrame.GetVoxelAtLocalPosition(localPoint);

                // Skips voxels already carrying Value 1 from an earlier hit. HasDestroyedVoxel
                // below also catches repeats within the pending batch.
                if (voxel.HasValue && voxel.Value.Active && voxel.Value.Value != 1)
                {
                    PicaVoxelPoint voxelPoint = currentFrame.GetVoxelArrayPositionFromLocalPos(localPoint);

                    if (HasDestroyedVoxel(voxelPoint))
                    {
                        continue;
                    }

                    DestroyVoxelAfterWait(voxelPoint);

                    Voxel voxelCopy = new Voxel
                    {
                        Color = voxel.Value.Color,
                        State = VoxelState.Active
                    };

                    Vector3 voxelWorldPosition = currentFrame.transform.TransformPoint(localPoint);
                    Vector3 directionFromVolumeCenter = (voxelWorldPosition - volumeWorldCenter).normalized;
                    Vector3 outputDirection = directionFromVolumeCenter + impactDirection;

                    // Two particles per voxel: one thrown outward from the center, and one biased
                    // harder along the impact direction.
                    VoxelParticleSystem.Instance.SpawnSingle(voxelWorldPosition, voxelCopy, _volume.VoxelSize * 0.75f, 1f * outputDirection);
                    VoxelParticleSystem.Instance.SpawnSingle(voxelWorldPosition, voxelCopy, _volume.VoxelSize * 0.75f,3f * impactDirection + 1f * outputDirection);

                    pointsCut.Add(voxelPoint);

                    // The voxel stays active but is repainted with the hit color and Value 1 until
                    // Update clears it after the delay.
                    currentFrame.SetVoxelAtArrayPosition(voxelPoint, new Voxel
                    {
                        Color = Singleton<AttackManager>.Instance.HitColor,
                        State = VoxelState.Active,
                        Value = 1
                    });

                    didCut = true;
                }
            }
        }

        if (didCut)
        {            
            // Only cuts bump the counter; stabs leave it as it is.
            _numTimesCut++;

            DisconnectSegmentsAfterCut(pointsCut, attackID, impactDirection, knockbackOnImpact, damageOrigin);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Samples world points along the segment from lastPosition to newPosition. At the first unhit
    /// active voxel, it destroys the cube of side 2r+1 around that voxel and stops; for example, a
    /// radius of 1 covers 27 candidate voxels. It always requests knockback when it reports damage.
    /// </summary>
    public bool TryStabVolume(Vector3 lastPosition, Vector3 newPosition, int attackID, int voxelDestructionRadius, Character damageOrigin)
    {
        Frame currentFrame = _volume.GetCurrentFrame();

        float rayPrecision = 0.03f; // rays are evenly placed with roughly this much space between them

        // step distance between each point
        Vector3 worldOverallRayMovement = newPosition - lastPosition;

        int numSteps = Mathf.CeilToInt(worldOverallRayMovement.magnitude / rayPrecision);

        Vector3 impactDirection = worldOverallRayMovement.normalized;

        bool didCut = false;
        List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();

        for (int j = 0; j <= numSteps; j++)
        {
            float progressOnRay = (float) j / numSteps;

            Vector3 newPoint = lastPosition + (worldOverallRayMovement * progressOnRay);
            // Recomputed on each step, but the value does not change within the loop.
            Vector3 volumeWorldCenter = currentFrame.GetVoxelWorldPosition(currentFrame.XSize/2, currentFrame.YSize/2, currentFrame.ZSize/2);

            Voxel? voxel = currentFrame.GetVoxelAtWorldPosition(newPoint);
            if (voxel.HasValue && voxel.Value.Active && voxel.Value.Value != 1)
            {
                PicaVoxelPoint voxelPoint = currentFrame.GetVoxelArrayPosition(newPoint);

                if (HasDestroyedVoxel(voxelPoint))
                {
                    continue;
                }

                didCut = true;

                for (int k = -voxelDestructionRadius; k <= voxelDestructionRadius; k++)
                {
                    for (int l = -voxelDestructionRadius; l <= voxelDestructionRadius; l++)
                    {
                        for (int m = -voxelDestructionRadius; m <= voxelDestructionRadius; m++)
                        {
                            tryDestroyVoxel(currentFrame, voxelPoint.X + k, voxelPoint.Y + l,
                                voxelPoint.Z + m, volumeWorldCenter, impactDirection, pointsCut);
                        }
                    }

                }

                // Only the first voxel struck along the ray starts a destruction cube.
                break;
            }
        }

        if (didCut)
        {
            DisconnectSegmentsAfterCut(pointsCut, attackID, impactDirection, true, damageOrigin);
            return true;
        }

        return false;
    }

    // used from stab attack
    private void tryDestroyVoxel(Frame currentFrame, int x, int y, int z, Vector3 volumeWorldCenter, Vector3 impactDirection, List<PicaVoxelPoint> pointsCut)
    {
        Voxel? nullableVoxel = currentFrame.GetVoxelAtArrayPosition(x, y, z);

        if (nullableVoxel.HasValue)
        {
            Voxel voxel = nullableVoxel.Value;

            if (voxel.Active && voxel.Value != 1)
            {
                PicaVoxelPoint voxelPoint = new PicaVoxelPoint(x, y, z);

                if (HasDestroyedVoxel(voxelPoint))
                {
                    return;
                }

                DestroyVoxelAfterWait(voxelPoint);

                Voxel voxelCopy = new Voxel
                {
                    Color = nullableVoxel.Value.Color,
                    State = VoxelState.Active
                };

                Vector3 worldPosition = currentFrame.GetVoxelWorldPosition(x, y, z);
                Vector3 directionFromVolumeCenter = (worldPosition - volumeWorldCenter).normalized;
                Vector3 outputDirection = directionFromVolumeCenter + impactDirection;

                // Stabs emit one full-size particle pushed at triple speed, unlike the two smaller
                // particles per voxel from cuts.
                VoxelParticleSystem.Instance.SpawnSingle(worldPosition, voxelCopy, _volume.VoxelSize, 3f * outputDirection);
               
                pointsCut.Add(voxelPoint);

                currentFrame.SetVoxelAtArrayPosition(voxelPoint, new Voxel
                {
                    Color = Singleton<AttackManager>.Instance.HitColor,
                    State = VoxelState.Active,
                    Value = 1
                });
            }
        }
    }

    public Character GetOwner()
    {
        // Searches this object and its ancestors, so it finds the Character even when the part is
        // deeply nested.
        return GetComponentInParent<Character>();
    }

    /// <summary>
    /// Resets the parent seam list and resolves the parent volume, using the override if one is
    /// set. For each active voxel it tests the six face neighbours against the parent frame. When
    /// OnlyConnectTopYToParent is set, it then trims the seam to the top layer. Child connection
    /// lists are not reset; AddChildConnection avoids duplicate indexes instead.
    /// </summary>
    private void populateBodyPartConnectionLists()
    {
        _parentConnectionArrayPositions = new List<int>();

        Volume volume = GetComponent<Volume>();
        Frame frame = GetComponent<Volume>().GetCurrentFrame();
        // This is this same component, since volume sits on this GameObject.
        MechBodyPart bodyPart = volume.GetComponent<MechBodyPart>();

        Volume parentVolume;

        if (ConnectedParentOverride != null)
        {
            parentVolume = ConnectedParentOverride;
        }
        else
        {
            parentVolume = findParentVolume(transform.parent, transform);
        }

        // With no parent volume, the seam list stays empty and ParentBodyPart is not touched.
        if (parentVolume == null) return;

        Frame parentFrame = parentVolume.GetCurrentFrame();
        MechBodyPart parentBodyPart = parentVolume.GetComponent<MechBodyPart>();

        // find all parent connections.
        for (int i = 0; i < frame.XSize; i++)
        {
            for (int j = 0; j < frame.YSize; j++)
            {
                for (int k = 0; k < frame.ZSize; k++)
                {
                    Voxel? voxel = frame.GetVoxelAtArrayPosition(i, j, k);
                    
                    if (voxel != null && voxel.Value.Active)
                    {
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, 1, 0, 0);
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, -1, 0, 0);
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, 0, 1, 0);
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, 0, -1, 0);
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, 0, 0, 1);
                        addParentConnectionIfPresent(i, j, k, frame, bodyPart, parentFrame, parentBodyPart, 0, 0, -1);
                    }
                }
            }
        }

        // level 1: halve the number of parent connections by only joining the top part of the pecs and chest, etc.
        if (OnlyConnectTopYToParent)
        {
            List<int> newParentConnectionArrayPositions = new List<int>();
            List<int> newChildConnectionArrayPositions = new List<int>();

            // Sentinel value. The highestYFound < 0 test below treats the first seam voxel found
            // as a new highest layer.
            int highestYFound = -100000;

            for (int i = 0; i < frame.XSize; i++)
            {
                for (int j = 0; j < frame.YSize; j++)
                {
                    for (int k = 0; k < frame.ZSize; k++)
                    {
                        int arrayIndex = frame.GetArrayIndex(i, j, k);

                        if (_parentConnectionArrayPositions.Contains(arrayIndex))
                        {
                            // a higer point! let's start over
                            if (highestYFound < 0 || j > highestYFound)
                            {
                                highestYFound = j;
                                newParentConnectionArrayPositions.Clear();
                                newChildConnectionArrayPositions.Clear();
                            }

                            // same Y, we're a contender
                            if (j == highestYFound)
                            {
                                newParentConnectionArrayPositions.Add(arrayIndex);

                                Vector3 voxelWorldPos = frame.GetVoxelWorldPosition(i, j, k);
                                voxelWorldPos.y -= 0.05f; // account for discrepency between parts being offset by a couple inches.

                                // Maps the kept voxel to its index in the parent frame, so the
                                // parent's child seam matches the trimmed layer.
                                int parentArrayIndex =
                                    parentFrame.GetArrayIndex(parentFrame.GetVoxelArrayPosition(voxelWorldPos));

                                newChildConnectionArrayPositions.Add(parentArrayIndex);
                            }
                        }
                    }
                }
            }

            // If nothing was found, the full seam computed above is kept on both sides.
            if (newParentConnectionArrayPositions.Count > 0)
            {
                _parentConnectionArrayPositions = newParentConnectionArrayPositions;
                parentBodyPart.ReplaceChildConnections(this, newChildConnectionArrayPositions);
            }
        }

        print(gameObject.name + " " + transform.parent.gameObject.name + " ||| parent connections: " + _parentConnectionArrayPositions.Count);
    }

    /// <summary>
    /// Looks at the parent frame at the world position of one face neighbour. If a parent voxel is
    /// active there and lies within 1.25 parent voxel sizes of our voxel, it links both sides: our
    /// voxel joins the parent seam, and the parent voxel joins the parent's child connection for
    /// us. For example, with a voxel size of 0.1 the limit is 0.125.
    /// </summary>
    private void addParentConnectionIfPresent(int ourX, int ourY, int ourZ, Frame ourFrame, MechBodyPart ourBodyPart,
        Frame parentFrame, MechBodyPart parentBodyPart, int offsetX, int offsetY, int offsetZ)
    {
        Vector3 voxelWorldPosition = ourFrame.GetVoxelWorldPosition(ourX + offsetX, ourY + offsetY, ourZ + offsetZ);
        Voxel? parentCheckVoxel = parentFrame.GetVoxelAtWorldPosition(voxelWorldPosition);

        if (parentCheckVoxel == null) return;

        if (parentCheckVoxel.HasValue && parentCheckVoxel.Value.Active)
        {
            // get the closest connection in the parent
            PicaVoxelPoint parentClosestPoint = parentFrame.GetVoxelArrayPosition(voxelWorldPosition);

            // get the child's corresponding point in the parent. this should be "close-ish" to the
            // 'closest point' above, but we want to avoid very weird connections from Marines. One example:
            // Heavies bring their backpack and head much longer than the body part should be...so we're
            // trying to avoid connecting chest at the first voxel X/Y/Z offset that's present.
            Vector3 parentClosestWorldPosition = parentFrame.GetVoxelWorldPosition(parentClosestPoint.X, parentClosestPoint.Y, parentClosestPoint.Z);
            Vector3 thisClosestWorldPosition = ourFrame.GetVoxelWorldPosition(ourX, ourY, ourZ);
            float dist = (parentClosestWorldPosition - thisClosestWorldPosition).magnitude;

            // bigger than we should be connecting
            if (dist > 1.25f * parentFrame.ParentVolume.VoxelSize)
            {
                return;
            }

            // the bodypart our points are inside is checking this body part for connections
            int childConnectionArrayindex = ourFrame.GetArrayIndex(ourX, ourY, ourZ);

            // Set on each accepted neighbour, so the last parent seen wins.
            ourBodyPart.ParentBodyPart = parentBodyPart;

            // Several neighbours of one voxel can match, so the index is added only once.
            if (!_parentConnectionArrayPositions.Contains(childConnectionArrayindex))
            {
                _parentConnectionArrayPositions.Add(childConnectionArrayindex);
            }

            // the bodypart our neighboring point is in should also add a connection to us
            int parentConnectionArrayIndex =
                parentFrame.GetArrayIndex(parentFrame.GetVoxelArrayPosition(voxelWorldPosition));

            parentBodyPart.AddChildConnection(parentConnectionArrayIndex, ourBodyPart);
        }
    }

    /// <summary>
    /// Finds the connection entry for the child or creates one, then adds the index only if it is
    /// not already listed.
    /// </summary>
    public void AddChildConnection(int arrayIndex, MechBodyPart childBodyPart)
    {
        BodyPartConnection connection = null;

        for (int i = 0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                connection = _childConnections[i];
                break;
            }
        }

        if (connection == null)
        {
            connection = new BodyPartConnection();
            connection.BodyPart = childBodyPart;
            connection.ConnectionArrayPositions = new List<int>();
            _childConnections.Add(connection);
        }

        if (!connection.ConnectionArrayPositions.Contains(arrayIndex))
        {
            connection.ConnectionArrayPositions.Add(arrayIndex);
        }
    }

    /// <summary>
    /// Swaps in the given list object for the first matching child. It does nothing if the child is
    /// not connected.
    /// </summary>
    public void ReplaceChildConnections(MechBodyPart childBodyPart, List<int> parentArrayIndexesToKeep)
    {
        // replace the parent array positions for this connection.
        for (int i = 0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                _childConnections[i].ConnectionArrayPositions = parentArrayIndexesToKeep;
                return;
            }
        }
    }

    /// <summary>
    /// Climbs the hierarchy one level at a time and returns the first direct child that has a
    /// Volume at some level. The climb stops at the root, or when the next ancestor has a
    /// FirstPersonMover.
    /// </summary>
    private Volume findParentVolume(Transform parentTransform, Transform originalTransform)
    {
        Volume volume = findVolumeInChildren(parentTransform, originalTransform);

        if (volume != null)
        {
            return volume;
        }
        else if (parentTransform.parent != null && parentTransform.parent.GetComponent<FirstPersonMover>() == null)
        {
            // NOTE: level 1 commander is the user, so we have to roll up to top of the game.
            return findParentVolume(parentTransform.parent, originalTransform);
        }

        return null;
    }

    // I'm not sure exactly how multiple children are handled by unity...so we search the full tree and abort
    // as soon as we find something weird
    private Volume findVolumeInChildren(Transform transformToSearch, Transform originalTransform)
    {
        // On the first call this matches, so siblings of the part are never searched. The search
        // really starts at the grandparent, whose direct children include the part's own parent.
        if (transformToSearch == originalTransform.parent)
        {
            return null;
        }

        // Only direct children are checked, not deeper descendants.
        for (int i = 0; i < transformToSearch.childCount; i++)
        {
            Transform childTransform = transformToSearch.GetChild(i);

            Volume foundVolume = childTransform.GetComponent<Volume>();

            if (foundVolume != null)
            {
                // The first child in sibling order that has a Volume is chosen.
                return foundVolume;
            }
        }

        return null;
    }
}
