/*
 * Splits a voxel frame into groups of face-connected voxels by flood-filling outward from the six
 * neighbours of each damaged position. Setup must supply the frame first, and
 * AreAllVoxelsConnected and GetConnectedGroups read the groups built by the latest
 * PopulateConnectedGroupsAround call. Each flat voxel index maps to its group list, which lets a
 * later fill detect voxels that are already claimed.
 */
using UnityEngine;
using System.Collections.Generic;
using PicaVoxel;

public class VoxelIslandDetector
{
	public Frame _voxelFrame;
	public Dictionary<int, List<PicaVoxelPoint>> _connectedGroups;
	private List<List<PicaVoxelPoint>> _allGroups;
	
	public void Setup(Frame frame)
	{
		_voxelFrame = frame;
	}
	
	public bool AreAllVoxelsConnected()
	{
		// Having zero groups also counts as connected.
		return (_allGroups.Count <= 1);
	}
	
	public List<List<PicaVoxelPoint>> GetConnectedGroups()
	{
		return _allGroups;
	}
	
	/// <summary>
	/// recursionsLeft bounds the fill depth. The default -1 only decreases and never reaches 0, so
	/// the fill is unbounded. With 3, seeds are visited at 2 and their neighbours at 1, and the
	/// fill stops at 0.
	/// </summary>
	public void PopulateConnectedGroupsAround(List<PicaVoxelPoint> damagedVoxelPositions, int recursionsLeft = -1)
	{
		if (_connectedGroups == null)
		{
			_connectedGroups = new Dictionary<int, List<PicaVoxelPoint>>();
			_allGroups = new List<List<PicaVoxelPoint>>();
		}
		else
		{
			_connectedGroups.Clear();
			_allGroups.Clear();
		}
		
		for (int i = 0; i < damagedVoxelPositions.Count; ++i)
		{
			int x = damagedVoxelPositions[i].X;
			int y = damagedVoxelPositions[i].Y;
			int z = damagedVoxelPositions[i].Z;
			
			// Top-level calls pass no group, so a neighbour already in a group is skipped and an
			// unclaimed one starts a new group.
			populateConnectedGroupsAround(x + 1, y, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x - 1, y, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y + 1, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y - 1, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y, z + 1, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y, z - 1, recursionsLeft - 1);
		}
	}
	
	private void populateConnectedGroupsAround(int x, int y, int z, int recursionsLeft, List<PicaVoxelPoint> currentExpandGroup = null)
	{
		if (recursionsLeft == 0 || x < 0 || y < 0 || z < 0 || x >= _voxelFrame.XSize || y >= _voxelFrame.YSize || z >= _voxelFrame.ZSize)
		{
			return;
		}
		
		// Flat index with x varying fastest: with XSize 4 and YSize 3, (1, 2, 1) gives 1 + 4 * (2
		// + 3 * 1) = 21.
		int index = x + _voxelFrame.XSize * (y + _voxelFrame.YSize * z);
		
		if (_connectedGroups.ContainsKey(index))
		{
			// We started part of a different group, but the current group is bridging it! Give that option group to this group
			if (currentExpandGroup != null && _connectedGroups[index] != currentExpandGroup)
			{
				// Every point of the other group is reassigned to this list, which absorbs them,
				// and the other list is removed from _allGroups.
				List<PicaVoxelPoint> pointsToSwap = _connectedGroups[index];
				for (int i = 0; i < pointsToSwap.Count; ++i)
				{
					int swapIndex = pointsToSwap[i].X + _voxelFrame.XSize * (pointsToSwap[i].Y + _voxelFrame.YSize * pointsToSwap[i].Z);
					_connectedGroups[swapIndex] = currentExpandGroup;
				}
				
				currentExpandGroup.AddRange(pointsToSwap);
				_allGroups.Remove(pointsToSwap);
			}
			
			// We've already looked at this point!
			return;
		}
		
		Voxel voxel = _voxelFrame.Voxels[index];
		// Inactive voxels and voxels whose Value is 1 stop the fill and join no group.
		if (!voxel.Active || voxel.Value == 1)
		{
			return;
		}
		
		// Create the group if we don't have one yet
		if (currentExpandGroup == null)
		{
			currentExpandGroup = new List<PicaVoxelPoint>();
			_allGroups.Add(currentExpandGroup);
		}
		
		_connectedGroups[index] = currentExpandGroup;
		currentExpandGroup.Add(new PicaVoxelPoint(x, y, z));
		
		populateConnectedGroupsAround(x + 1, y, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x - 1, y, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y + 1, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y - 1, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y, z + 1, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y, z - 1, recursionsLeft - 1, currentExpandGroup);
	}
}
