// Stand-in of the Online Maps Asset Store package (a map renderer): the map's centre and zoom, and 3D
// markers whose instances are copies of a prefab placed on the map. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    public int zoom;
    public double longitude;
    public double latitude;

    /// <summary>
    /// Gives the centre, longitude first.
    /// </summary>
    public void GetPosition(out double lng, out double lat)
    {
        lng = longitude;
        lat = latitude;
    }
}

public class OnlineMapsMarker3D
{
    public GameObject instance;
    public string tag;
}

public class OnlineMapsTileSetControl : MonoBehaviour
{
    public bool allowUserControl = true;
    private readonly List<OnlineMapsMarker3D> markers = new List<OnlineMapsMarker3D>();

    public OnlineMapsMarker3D AddMarker3D(Vector2 lngLat, GameObject prefab, string tag)
    {
        OnlineMapsMarker3D marker = new OnlineMapsMarker3D();
        marker.instance = Instantiate(prefab, transform, false);
        marker.instance.transform.position = lngLat;
        marker.tag = tag;
        markers.Add(marker);
        return marker;
    }

    public void RemoveAllMarker3DWithTag(string tag)
    {
        markers.FindAll(m => m.tag == tag).ForEach(m => Destroy(m.instance));
        markers.RemoveAll(m => m.tag == tag);
    }
}
