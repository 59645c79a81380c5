/*
 * Counts a car's progress round a track. Each frame it measures the distance to the next
 * checkpoint in order, moves on when within 75 units, and adds a lap when the index wraps to the
 * first checkpoint. Checkpoints are the children of a Checkpoints object under the car's root
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    #region KeyWords
    private const string CHECKPOINT_PATH = "TracksFeatures/Checkpoints";
    private const string TRACK_FEATURES_PREFIX = "TracksFeatures";
    private const string CHECKPOINTS = "Checkpoints";
    #endregion KeyWords

    #region Constants
    private const int DISTANCE_FROM_WAYPOINT = 75;
    #endregion Constants

    #region Checkpoints
    private Transform checkpoints;

    private List<Transform> checkpointList;
    [HideInInspector]
    public int checkpointPassedID;
    [HideInInspector]
    public float distanceToNearestCheckPoint = 0;
    [HideInInspector]
    public int lap;
    [HideInInspector]
    public float passed;

    #endregion Checkpoints

    private void Start()
    {
        FindCheckpoints();
        checkpointList = new List<Transform>();
        checkpointPassedID = 0;
        // Starts at -1, so the first wrap after the last checkpoint makes it 0.
        lap = -1;
        passed = 0;

        for (int i = 0; i < checkpoints.childCount; i++)
        {
            checkpointList.Add(checkpoints.GetChild(i));
        }
    }

    void Update()
    {
        CheckDistance();
    }

    private void CheckDistance()
    {
        // At most one checkpoint per frame. With three checkpoints, reaching 0, 1 and 2 moves the
        // index to 1, 2, then 0, which counts the lap.
        if (Vector3.Distance(transform.position,
            checkpointList[checkpointPassedID].position) < DISTANCE_FROM_WAYPOINT)
        {
            checkpointPassedID++;
            checkpointPassedID %= checkpointList.Count;
            if (checkpointPassedID == 0)
            {
                lap++;
            }
            distanceToNearestCheckPoint = Vector3.Distance(transform.position,
            checkpointList[checkpointPassedID].position);
        }
        else
        {
            distanceToNearestCheckPoint = Vector3.Distance(transform.position,
            checkpointList[checkpointPassedID].position);
        }
    }

    private void FindCheckpoints()
    {
        Transform currentCarTransform = transform;

        // Climbs to the root; the only Transform on the root is its own, so the loop checks the
        // root's name, which must contain TracksFeatures and have a Checkpoints child or
        // checkpoints stays null and Start throws.
        while (currentCarTransform.parent)
        {
            currentCarTransform = currentCarTransform.parent;
        }

        Transform[] transforms = currentCarTransform.GetComponents<Transform>();
        foreach (Transform tran in transforms)
        {
            if (tran.name.Contains(TRACK_FEATURES_PREFIX))
            {
                checkpoints = currentCarTransform.Find(CHECKPOINTS);

                break;
            }
        }
    }
}
