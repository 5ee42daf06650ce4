/*
 * Computes a 2D convex hull with the QuickHull scheme. quickHull takes the points with the
 * smallest and largest x as the first two hull points and splits the rest by which side of the
 * line between them they lie. hullSet then recursively adds the point furthest from each edge and
 * recurses on the points still outside the two new edges. pointLocation gives the side as ±1 from
 * a cross product. The hull list is shared through the recursion and filled in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindHull
{
    // \param  points      A List<Vector2> of the input points

    // \return             A List<Vector2> of the points of the convex hull
    private List<Vector2> quickHull(List<Vector2> points)
    {
        // With fewer than three points, the input list itself is returned, not a new one.
        List<Vector2> convexHull = new List<Vector2>();
        if (points.Count < 3)
        {
            return points;
        }
        int pointWithMinX = -1, pointWithMaxX = -1;
        float minX = Single.MaxValue, maxX = Single.MinValue;
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].x < minX)
            {
                minX = points[i].x;
                pointWithMinX = i;
            }
            if (points[i].x > maxX)
            {
                maxX = points[i].x;
                pointWithMaxX = i;
            }
        }
        Vector2 A = points[pointWithMinX];
        Vector2 B = points[pointWithMaxX];
        convexHull.Add(A);
        convexHull.Add(B);
        // These removals change the caller's list, each taking out the first entry equal to A or
        // B.
        points.Remove(A);
        points.Remove(B);

        List<Vector2> leftSet = new List<Vector2>();
        List<Vector2> rightSet = new List<Vector2>();

        for (int i = 0; i < points.Count; i++)
        {
            Vector2 p = points[i];
            // Points with a non-positive cross product against A→B go to leftSet, the rest to
            // rightSet. With A (0,0) and B (4,0), (2,3) gives 12 and goes to rightSet, while
            // (2,−1) gives −4 and goes to leftSet.
            if (pointLocation(A, B, p) == -1)
                leftSet.Add(p);
            else
                rightSet.Add(p);
        }

        // Continuing the example, (2,3) is inserted before B, giving [A,(2,3),B], then (2,−1) goes
        // before A at index 0, giving [(2,−1),A,(2,3),B], read as a cycle.
        hullSet(A, B, rightSet, convexHull);
        hullSet(B, A, leftSet, convexHull);

        return convexHull;
    }


    float Distance(Vector2 A, Vector2 B, Vector2 C)
    {
        float ABx = B.x - A.x;
        float ABy = B.y - A.y;
        // The absolute cross product of AB and AC equals |AB| times C's distance from line AB.
        // Since A and B are fixed within one hullSet call, it ranks points as the true distance
        // would.
        float num = ABx * (A.y - C.y) - ABy * (A.x - C.x);
        if (num < 0)
            num = -num;
        return num;
    }

    void hullSet(Vector2 A, Vector2 B, List<Vector2> set, List<Vector2> hull)
    {
        
        // New points go just before B, so they land between A and B in the cyclic hull list.
        int insertPosition = hull.IndexOf(B);
        if (set.Count == 0)
        {
                return;
        }
        if (set.Count == 1)
        {
            Vector2 p = set[0];
            set.Remove(p);
            hull.Insert(insertPosition, p);
            
            return;
        }
       


        float dist = Single.MinValue;
        int furthestPoint = -1;
        for (int i = 0; i < set.Count; i++)
        {
            Vector2 pt = set[i];
            float distance = Distance(A, B, pt);
            if (distance > dist)
            {
                dist = distance;
                furthestPoint = i;
            }
        }
        Vector2 P = set[furthestPoint];
        set.RemoveAt(furthestPoint);
        hull.Insert(insertPosition, P);
        

        List<Vector2> leftSetAP = new List<Vector2>();
        
        for (int i = 0; i < set.Count; i++)
        {
            Vector2 M = set[i];
            // Given a set on the positive side of A→B, points on the positive side of A→P lie
            // beyond edge AP of triangle A,B,P. Points inside the triangle fall into neither
            // sublist and are dropped.
            if (pointLocation(A, P, M) == 1)
            {
                leftSetAP.Add(M);
               
            }
        }

        List<Vector2> leftSetPB = new List<Vector2>();


        for (int i = 0; i < set.Count; i++)
        {
            Vector2 M = set[i];
            if (pointLocation(P, B, M) == 1)
            {
                leftSetPB.Add(M);
               
            }
        }

      
        
        hullSet(A, P, leftSetAP, hull);
        hullSet(P, B, leftSetPB, hull);
    }

    float pointLocation(Vector2 A, Vector2 B, Vector2 P)
    {
        float cp1 = (B.x - A.x) * (P.y - A.y) - (B.y - A.y) * (P.x - A.x);
        // Returns 1 when P is left of A→B in a y-up frame, and −1 otherwise, including for
        // collinear points.
        return (cp1 > 0) ? 1 : -1;
    }
}
