/*
 * Moves the camera in LateUpdate, easing it toward a point offset from target or toward a fixed
 * observer point. SwitchToObserverView sets that point and ReturnToTarget leaves observer mode.
 * The private helpers work from allPlayers: a frustum fit, a centroid, the furthest player and an
 * absolute-value bounds rect.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour {
    public List<Player> allPlayers = new List<Player>();
    public float radius = 1f;
    public Player target;
    public float cameraDistance;
    public float cameraHeight;
    public float camOffset;
    private Vector3 observerPosition = Vector3.zero;
    private bool isInObserverMode;

    /// <summary>
    /// Treats each plane as Dot(normal, x) = distance with unit normals. point1 lies on p1, and aux
    /// runs within p1 across the shared line. The step along aux makes Dot(result, p2.normal) equal
    /// p2.distance. The result is one point on the line; the line's direction is the cross product
    /// of the normals.
    /// </summary>
    private Vector3 PlanePlaneIntersection(Plane p1, Plane p2) {
        Vector3 direction = Vector3.Cross(p1.normal, p2.normal);
        Vector3 point1 = p1.normal * p1.distance;
        Vector3 aux = Vector3.Cross(direction, p1.normal);
        return point1 + aux * (p2.distance - Vector3.Dot(point1, p2.normal)) / Vector3.Dot(aux, p2.normal);
    }

    private Vector3 ComputeCameraPosition() {
        // Indices 0 to 3 are Unity's left, right, bottom and top planes; near and far are not
        // used.
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.mainCamera);
        float[] distances = {
            float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue
        };

        // Goes plane by plane and keeps the smallest distance among the players.
        for (int i = 0; i < 4; i++) {
            Plane plane = planes[i];
            foreach (Player player in allPlayers) {
                // Subtracting radius keeps a sphere around each player inside, e.g. a projection
                // of 5 with radius 1 gives 4.
                float distance = Vector3.Dot(player.transform.position, plane.normal) - radius;
                if (distance < distances[i]) {
                    distances[i] = distance;
                }
            }
        }

        Vector3 lineDir1 = Vector3.Cross(planes[0].normal, planes[1].normal);
        Vector3 lineDir2 = Vector3.Cross(planes[2].normal, planes[3].normal);

        Plane pl1 = new Plane(planes[0].normal, distances[0]);
        Plane pl2 = new Plane(planes[1].normal, distances[1]);
        Vector3 pl12Intersect = PlanePlaneIntersection(pl1, pl2);

        Plane pl3 = new Plane(planes[2].normal, distances[2]);
        Plane pl4 = new Plane(planes[3].normal, distances[3]);
        Vector3 pl34Intersect = PlanePlaneIntersection(pl3, pl4);

        // Each line's point slides along its direction toward the other line's point. The point
        // with the smaller projection on the camera's forward axis, the one further back, is
        // returned.
        Vector3 v1 = pl12Intersect + (lineDir1 * Vector3.Dot(lineDir1, pl34Intersect - pl12Intersect));
        Vector3 v2 = pl34Intersect + (lineDir2 * Vector3.Dot(lineDir2, pl12Intersect - pl34Intersect));

        float proj1 = Vector3.Dot(v1, Camera.mainCamera.transform.forward);
        float proj2 = Vector3.Dot(v2, Camera.mainCamera.transform.forward);

        if (proj1 < proj2) {
            return v1;
        } else {
            return v2;
        }
    }

    public void LateUpdate() {
        if (target == null) {
            return;
        }

        // E.g. target at the origin, cameraHeight 3 and cameraDistance -5 give a goal of (0, 3,
        // -5); observer mode replaces this goal outright.
        Vector3 pos = target.transform.position;
        pos.y += cameraHeight;
        pos.z += cameraDistance;
        if (isInObserverMode) {
            pos = observerPosition;
        }

        // Lerp clamps its factor at 1: at 60 fps the factor is about 0.17, covering a sixth of the
        // gap each frame, while below 10 fps the camera jumps straight to the goal.
        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * 10);
        if (!isInObserverMode) {
            transform.LookAt(target.transform.position + Vector3.up * camOffset);
        } else {
            // A fixed view, turned 180 degrees about Y and tilted 7 degrees down, whatever the
            // target does.
            transform.localRotation = Quaternion.Euler(7, 180, 0);
        }
    }

    public void ReturnToTarget() {
        isInObserverMode = false;
    }

    public void SwitchToObserverView(Vector3 newPosition) {
        observerPosition = newPosition;
        isInObserverMode = true;
    }

    private Vector3 GetCenterPosition() {
        Vector3 center = Vector3.zero;

        foreach (Player player in allPlayers) {
            center += player.transform.position;
        }

        center.x /= allPlayers.Count;
        center.y /= allPlayers.Count;
        center.z /= allPlayers.Count;

        return center;
    }

    private Vector3 GetFurthestPlayerPositionFromPosition(Vector3 position) {
        // Needs at least one player. Squared lengths avoid square roots, and the strict comparison
        // keeps the earlier player on ties.
        Vector3 furthest = allPlayers[0].transform.position;

        for (int i = 1; i < allPlayers.Count; i++) {
            if ((position - furthest).sqrMagnitude < (position - allPlayers[i].transform.position).sqrMagnitude) {
                furthest = allPlayers[i].transform.position;
            }
        }

        return furthest;
    }

    private Rect PlayerBounds {
        get {
            Rect rect = new Rect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

            foreach (Player player in allPlayers) {
                Vector3 position = player.transform.position;
                // Absolute x and y put mirrored positions together; z plays no part.
                position.x = Mathf.Abs(position.x);
                position.y = Mathf.Abs(position.y);

                if (position.x < rect.xMin) {
                    rect.xMin = position.x;
                }

                if (position.x > rect.xMax) {
                    rect.xMax = position.x;
                }

                if (position.y < rect.yMin) {
                    rect.yMin = position.y;
                }

                if (position.y > rect.yMax) {
                    rect.yMax = position.y;
                }
            }

            return rect;
        }
    }
}
