/*
 * Frames every CameraTrackTarget. Each LateUpdate merges the world bounds of their renderers,
 * skipping LineRenderers and IgnoreCameraTrack objects, with those of graphics on world-space
 * canvases. It clamps the box with CameraBounds.IntersectBounds, then eases position toward the
 * box center and orthographic size toward its larger half-extent. CalcView subscribers can add an
 * offset on top, and UsedThisFrame lists each object that contributed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AutoCamera : SingletonBehavior<AutoCamera>
{
    public event Action<RefWrap<Vector3>> CalcView;

    RefWrap<Vector3> _offset = new RefWrap<Vector3>();

    Vector3 positionValue;

    [SerializeField] List<UnityEngine.Object> UsedThisFrame;

    Camera _cam;
    public Camera Cam
    {
        get
        {
            if (!_cam)
            {
                _cam = GetComponent<Camera>();
            }
            return _cam;
        }
    }

    public float TrackSpeed = 8;

    public float MinZoom = 5;

    private void OnEnable()
    {
        positionValue = transform.position;
    }

    private Vector3[] tempCornerArray = new Vector3[4];

    private void LateUpdate()
    {
        UsedThisFrame.Clear();
        bool hadBound = false;
        Bounds tgBounds = new Bounds();

        foreach (var target in CameraTrackTarget.Targets)
        {
            UsedThisFrame.Add(target);

            foreach (var rend in target.GetComponentsInChildren<Renderer>())
            {
                if (rend is LineRenderer || rend.GetComponentNoAlloc<IgnoreCameraTrack>()) continue;

                Bounds myBd = rend.bounds;
                // The first box is copied rather than encapsulated into the default Bounds, which
                // would pull the origin into the frame.
                if (!hadBound)
                {
                    hadBound = true;
                    tgBounds = myBd;
                }
                else
                {
                    tgBounds.Encapsulate(myBd);
                }

                UsedThisFrame.Add(rend);
            }

            foreach (var canvas in target.GetComponentsInChildren<Canvas>())
            {
                if (canvas.GetComponentNoAlloc<IgnoreCameraTrack>())
                    continue;
                if (canvas.renderMode != RenderMode.WorldSpace)
                    continue;
                foreach (var graphic in canvas.GetComponentsInChildren<UnityEngine.UI.Graphic>())
                {
                    graphic.rectTransform.GetWorldCorners(tempCornerArray);

                    // A graphic may be rotated, so its axis-aligned box is built from the min and
                    // max of its four corners.
                    Vector3 min = Vector3.Min(Vector3.Min(Vector3.Min(tempCornerArray[0], tempCornerArray[1]), tempCornerArray[2]), tempCornerArray[3]);
                    Vector3 max = Vector3.Max(Vector3.Max(Vector3.Max(tempCornerArray[0], tempCornerArray[1]), tempCornerArray[2]), tempCornerArray[3]);
                    Bounds myBd = new Bounds();
                    myBd.min = min;
                    myBd.max = max;
                    if (!hadBound)
                    {
                        hadBound = true;
                        tgBounds = myBd;
                    }
                    else
                    {
                        tgBounds.Encapsulate(myBd);
                    }

                    UsedThisFrame.Add(graphic);
                }
            }
        }

        tgBounds = CameraBounds.IntersectBounds(tgBounds);

        Camera cam = GetComponent<Camera>();

        Vector3 pos = tgBounds.center;
        pos.z = 0;

        // Each frame closes a share of the gap: at 60 fps with TrackSpeed 8, about 13% of the
        // remaining distance.
        positionValue = Vector3.Lerp(positionValue, pos, Time.deltaTime * TrackSpeed);

        transform.position = positionValue;

        cam.farClipPlane = Mathf.Max(Mathf.Abs(tgBounds.max.z - tgBounds.min.z) + 5, cam.farClipPlane);
        // Both clip planes only widen: far grows to the depth span plus 5, and near moves below
        // the nearest depth minus 10.
        cam.nearClipPlane = Mathf.Min(cam.nearClipPlane, tgBounds.min.z - 10);

        if (CalcView != null)
        {
            // The offset is reset each frame and added after the smoothed position is stored, so
            // offsets never accumulate.
            _offset.Value = Vector3.zero;
            CalcView(_offset);
            transform.position += _offset.Value;
        }

        // For extents of (12, 6) and MinZoom 5, the size eases toward 12.
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, Mathf.Max(MinZoom, tgBounds.extents.x, tgBounds.extents.y), Time.deltaTime * TrackSpeed);
    }
}
