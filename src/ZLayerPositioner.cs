/*
 * Keeps a level's ZLayer components in drawing order and sets their world z from that order.
 * ZLayerInstantiated adds a new layer and its children, and ZlayersChanged refreshes parent
 * depths; both then call OrderZLayers. OrderZLayers sorts by group index and then layer index,
 * renumbers indexes from 0 within each group, and places the item at sorted position i at z =
 * -3·i. ZLayerComparer needs a ZLayerGroupManager, taken from ObjectPool in play mode or found in
 * the scene in the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Level))]
public class ZLayerPositioner : MonoBehaviour
{
    [SerializeField] public ZLayer[] zLayers;
    /// <summary>
    /// World z spacing between neighbouring layers; the layer at sorted position 4 ends up at z
    /// -12.
    /// </summary>
    private static float ZLAYERDISTANCE = 3;

    public void ZLayerInstantiated(ZLayer zLayer, Transform levelTransform)
    {
        zLayer.UpdateNumParents(levelTransform);
        // ResetIndex raises indexes below 9999 by 9999, so the new layer and its children sort
        // after existing layers of the same group before they are renumbered.
        zLayer.ResetIndex();
        List<ZLayer> zLayersList = new List<ZLayer>(zLayers);
        zLayersList.Add(zLayer);
        // Children are appended after the new layer itself; the array is rebuilt through a list
        // because arrays cannot grow.
        zLayersList.AddRange(new List<ZLayer>(zLayer.childZLayers));
        zLayers = zLayersList.ToArray();
        zLayers = OrderZLayers((ZLayer[])zLayers.Clone());
    }

    public void ZlayersChanged()
    {
        List<ZLayer> unorderedZlayersList = new List<ZLayer>(zLayers);
        zLayers = unorderedZlayersList.ToArray();

        for (int i = 0; i < zLayers.Length; i++)
        {
            zLayers[i].UpdateNumParents(transform);
        }

        zLayers = OrderZLayers((ZLayer[])zLayers.Clone());
    }

    public ZLayer[] OrderZLayers(ZLayer[] unorderedZLayers, bool setDepth = true)
    {
        for (int i = 0; i < unorderedZLayers.Length; i++)
        {
            // A count of zero is treated as not yet measured, so it is recomputed relative to this
            // object.
            if (unorderedZLayers[i].numParents == 0)
                unorderedZLayers[i].UpdateNumParents(transform);
        }

        IComparer zLayerComparer = new ZLayerComparer();
        ZLayer[] orderedZLayers = unorderedZLayers.Clone() as ZLayer[];
        Array.Sort(orderedZLayers, zLayerComparer);

        int indexCount = -1;
        string previousGroup = string.Empty;

        for (int i = 0; i < orderedZLayers.Length; i++)
        {
            // Indexes restart at 0 whenever the group changes, so groups A, A, B get indexes 0, 1,
            // 0.
            if (indexCount < 0 || orderedZLayers[i].zLayerGroupName != previousGroup)
            {
                previousGroup = orderedZLayers[i].zLayerGroupName;
                indexCount = 0;
            }

            orderedZLayers[i].index = indexCount;
            indexCount++;
        }

        if (setDepth)
        {
            int maxParents = 0;

            for (int i = 0; i < orderedZLayers.Length; i++)
            {
                if (orderedZLayers[i] != null && orderedZLayers[i].numParents > maxParents)
                    maxParents = orderedZLayers[i].numParents;
            }

            // Layers with the fewest parents are placed first, so a parent moves before its nested
            // layers, which then get their own z; z still comes from sorted position i, not from
            // depth.
            for (int numParents = 0; numParents <= maxParents; numParents++)
            {
                for (int i = 0; i < orderedZLayers.Length; i++)
                {
                    if (orderedZLayers[i] != null && orderedZLayers[i].numParents == numParents)
                    {
                        Transform objectTransform = orderedZLayers[i].gameObject.transform;

                        Vector3 newPosition = new Vector3(objectTransform.position.x, objectTransform.position.y, ZLAYERDISTANCE * -i);

                        // Writes only when the position actually differs, so unchanged transforms
                        // are left untouched.
                        if (objectTransform.position != newPosition)
                            objectTransform.position = newPosition;
                    }
                }
            }
        }

        return orderedZLayers;
    }
}

public class ZLayerComparer : IComparer
{
    /// <summary>
    /// Orders by group index and then by layer index; two different layers with equal keys log a
    /// warning and compare as equal.
    /// </summary>
    int IComparer.Compare(object a, object b)
    {
        ZLayer xZLayer = (ZLayer)a;
        ZLayer yZLayer = (ZLayer)b;

        ZLayerGroupManager zLayerGroupManager;

        // ObjectPool supplies the manager while playing; in the editor the scene is searched on
        // every comparison.
        if (Application.isPlaying)
            zLayerGroupManager = ObjectPool.zLayerGroupManager;
        else
            zLayerGroupManager = UnityEngine.Object.FindObjectOfType<ZLayerGroupManager>();

        ZLayerGroup xZLayerGroup = zLayerGroupManager.GetZLayerGroup(xZLayer.zLayerGroupName);
        ZLayerGroup yZLayerGroup = zLayerGroupManager.GetZLayerGroup(yZLayer.zLayerGroupName);

        if (xZLayerGroup.index > yZLayerGroup.index) { return 1; }
        else if (xZLayerGroup.index < yZLayerGroup.index) { return -1; }
        else if (xZLayer.index > yZLayer.index) { return 1; }
        else if (xZLayer.index < yZLayer.index) { return -1; }
        else
        {
            if (xZLayer != yZLayer)
                Debug.LogWarning("Found two layers with the same group and index: " + xZLayer.name + ", " + yZLayer.name);
        }

        return 0;
    }
}
