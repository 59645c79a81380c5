/*
 * Treats every descendant transform as a waypoint in hierarchy order and draws the path in the
 * editor as spheres joined by lines. The line closes back to the first point when isCircle is set,
 * and each gizmo pass refills the public path list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackPath : MonoBehaviour
{

    public bool isCircle;

    private Color pathColor = Color.white;
    public List<Transform> path;

    private void OnDrawGizmos()
    {
        Gizmos.color = pathColor;

        path = GetPath();

        for (int i = 0; i < path.Count; i++)
        {
            Vector3 currentPos = path[i].position;
            if (i > 0)
            {
                Gizmos.DrawLine(path[i - 1].position, currentPos);
            }

            if (i == path.Count - 1 && isCircle)
            {
                Gizmos.DrawLine(currentPos, path[0].position);
            }

            Gizmos.DrawSphere(currentPos, 2f);
        }
    }

    public List<Transform> GetPath()
    {
        List<Transform> path = new List<Transform>();

        // This call also returns this transform itself and skips inactive children by default, so
        // only the parent is filtered out below.
        Transform[] descendants = GetComponentsInChildren<Transform>();


        foreach (Transform item in descendants)
        {
            if (item != transform)
            {
                path.Add(item);
            }
        }

        return path;
    }

}
