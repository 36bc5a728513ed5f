using System;
using UnityEngine;

[Serializable]
public class ZLayer : MonoBehaviour
{
    // Do NOT edit the fields below, unless you REALLY know what you're doing
    [SerializeField] public string zLayerGroupName;
    [SerializeField] public int index;
    [SerializeField] public int numParents;

    [SerializeField] public ZLayer[] childZLayers;

    private const int MAX_INDEX = 9999; // dont worry about exceding this index, ZLayer index is reset whenever is instantiated

    private void OnDrawGizmos() { }


    public Transform GetLevelTransform()
    {
        Transform parentTransform = transform;

        while (parentTransform != transform.root && parentTransform.GetComponent<Level>() == null)
        {
            parentTransform = parentTransform.parent;
        }

        return parentTransform;
    }

    public void UpdateNumParents(Transform rootTransform)
    {
        if (this != null)
        {
            int numParents = 0;
            Transform parentTransform = transform;

            while (parentTransform != transform.root && parentTransform != rootTransform)
            {
                parentTransform = parentTransform.parent;
                numParents++;
            }

            this.numParents = numParents;
        }
    }

    public void ResetIndex()
    {
        if (index < MAX_INDEX)
            index += MAX_INDEX;

        for (int i = 0; i < childZLayers.Length; i++)
        {
            if (childZLayers[i].index < MAX_INDEX)
                childZLayers[i].ResetIndex();
        }
    }
}
