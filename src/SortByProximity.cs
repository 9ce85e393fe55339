/*
 * Groups a transform's children into clusters and moves them to the end of its sibling order. Sort
 * takes the first pending object and gathers what getObjsWithinRadius returns for it. It removes
 * those objects from the pending list and repeats until the list is empty. With clusterToParents,
 * each group goes under a new ClusterGroup object; otherwise the objects themselves are queued. At
 * the end, every queued object is reparented to activeTF and moved to the end of its siblings.
 * DistanceSort compares objects by their squared distance from the world origin.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
 
public static class SortByProximity
{
    public class DistanceSort : IComparer<GameObject>
    {
        public int Compare(GameObject a, GameObject b)
        {
            // Squared magnitudes order the same way as distances, so no square root is needed.
            return a.transform.position.sqrMagnitude.CompareTo(b.transform.position.sqrMagnitude);
        }
    }
 
    public static List<GameObject> Sort(Transform activeTF, bool clusterToParents = false, float clusterSize = 0)
    {
        // Gives null for a missing transform; the final return is also null whenever
        // clusterToParents is false, because parents is only created when grouping.
        if (activeTF == null)
        {
            return null;
        }

        List<GameObject> SortedList = activeTF.GetAllChildren();
        List<GameObject> unclusteredObjs = activeTF.GetAllChildren();
        List<GameObject> parentGroups = new List<GameObject>();
 
        GameObject anchor = activeTF.position.getClosestGameObj(unclusteredObjs);
 
        var lastPos = activeTF.position;
 
        List<GameObject> parents = null;
        if (clusterToParents) parents = new List<GameObject>();
 
        while (unclusteredObjs.Count > 0)
        {
            List<GameObject> objsInRadius = unclusteredObjs[0].transform.position.getObjsWithinRadius(unclusteredObjs, clusterSize);
            // Returns at once, before the reparenting loop, if nothing is found for the first
            // pending object; this also keeps the while loop from spinning forever.
            if (objsInRadius.Count == 0)
                return parents;
 
            Transform parentGroup = null;
 
            if (clusterToParents)
            {
                parentGroup = new GameObject("ClusterGroup").transform;
                // A new group starts under its first member's current parent and is moved under
                // activeTF at the end.
                parentGroup.parent = objsInRadius[0].transform.parent;
                parents.Add(parentGroup.gameObject);
                parentGroups.Add(parentGroup.gameObject);
            }
 
            foreach (GameObject obj in objsInRadius)
            {
                unclusteredObjs.Remove(obj);
 
                if (clusterToParents)
                {
                    obj.transform.parent = parentGroup;
                }
                else
                {
                    // Without grouping, each object is queued on its own, in the order its cluster
                    // was formed.
                    parentGroups.Add(obj);
                }
            }
        }
 
        foreach (GameObject obj in parentGroups)
        {
            // Each object in turn is moved to the end of the siblings, so a queue of A, B, C
            // leaves them last in that same order.
            obj.transform.parent = activeTF;
            obj.transform.SetAsLastSibling();
        }
 
        return parents;
    }
}
