using UnityEngine;
/// <summary>
/// Resaponsible for track path, mini-map's camera position and rotation on track.
/// </summary>
public class MinimapManager : MonoBehaviour
{
    /// <summary>
    /// Height of the drawn path above the ground.
    /// </summary>
    private const int MINIMAP_CAM_HEIGHT = 3;
    /// <summary>
    /// Height of the mini-map camera above the car.
    /// </summary>
    private const float MINIMAP_CAM_ALTITUDE = 80f;
    /// <summary>
    /// LineRenderer of the object.
    /// </summary>
    LineRenderer lineRenderer;
    /// <summary>
    /// Track paths.
    /// </summary>
    Transform trackPath;
    /// <summary>
    /// Gets or sets car transform.
    /// </summary>
    public Transform Car;
    /// <summary>
    /// Gets or sets minimap's camera.
    /// </summary>
    public Camera minimapCamera;
    /// <summary>
    /// Runs when object is enabled.
    /// </summary>
    private void OnEnable()
    {
        lineRenderer = GetComponent<LineRenderer>();
        trackPath = transform;

        // sets the number of points that make up the line; a circular path gets one more to close it.
        lineRenderer.positionCount = trackPath.childCount + (GetComponent<TrackPath>().isCircle ? 1 : 0);

        for (int i = 0; i < trackPath.childCount; i++)
        {
            // draws every individual segment according to the object's position in the scene and puts it slightly above the ground level.
            lineRenderer.SetPosition(i, new Vector3(trackPath.GetChild(i).position.x, trackPath.GetChild(i).position.y + MINIMAP_CAM_HEIGHT, trackPath.GetChild(i).position.z));
        }

        //sets the last point of the line to the location of the first one.
        if (GetComponent<TrackPath>().isCircle)
        {
            lineRenderer.SetPosition(trackPath.childCount, lineRenderer.GetPosition(0));
        }
        //sets the width of the line.
        lineRenderer.startWidth = 10f;
        lineRenderer.endWidth = 10f;
    }

    /// <summary>
    /// Runs each frame.
    /// </summary>
    private void Update()
    {
        float offsetY = 0;
        if (Car.GetChild(0).transform.GetComponent<CarManager>().currentSpeed > 0)
        {
            offsetY = Car.GetChild(0).transform.GetComponent<CarManager>().currentSpeed / Car.GetChild(0).transform.GetComponent<CarManager>().topSpeed;
            offsetY *= 100;
        }
        //takes the mini-map camera and repositions it along the track.
        minimapCamera.transform.position = new Vector3(Car.GetChild(0).transform.position.x, Car.GetChild(0).transform.position.y + MINIMAP_CAM_ALTITUDE + offsetY, Car.GetChild(0).transform.position.z);
        minimapCamera.transform.rotation = new Quaternion(minimapCamera.transform.rotation.x, Car.GetChild(0).transform.rotation.y, minimapCamera.transform.rotation.z, minimapCamera.transform.rotation.w);
        minimapCamera.transform.LookAt(Car.GetChild(0));
        
    }
}
