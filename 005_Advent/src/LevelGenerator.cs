/*
 * Procedural helpers that place level objects as LON records (numeric type, x, y and three spawn
 * rates) and print them in the bracketed set text format. Random scatter, scatter with a minimum
 * spacing, and straight walls each return a fresh list. Start only logs the result of
 * GenerateLevel, which returns an empty list.
 */
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

/// <summary>
/// Holds one generated object; spawn rates are whole percentages, 90 by default.
/// </summary>
public class LON //Level Object Notation -- Made as class for potential tags
{
    public int objectType;
    public float x;
    public float y;

    public int easySpawnRate = 90;
    public int mediumSpawnRate = 90;
    public int hardSpawnRate = 90;

    public LON(int type, float X, float Y)
    {
        objectType = type;
        x = X;
        y = Y;
    }

    public string Display()
    {
        string type;
        // Only types 1, 2 and 4 have names; every other value, including 0 and 3 from
        // GenerateRandomPointsInArea, prints as tree.
        switch (objectType)
        {
            case 1:
                type = "tree";
                break;
            case 2:
                type = "rock";
                break;
            case 4:
                type = "snowflake";
                break;
            default:
                type = "tree";
                break;
        }

        return "[" + type + "|" + x.ToString() + "," + y.ToString() + "|" + easySpawnRate.ToString() + "," + mediumSpawnRate.ToString() + "," + hardSpawnRate.ToString() + "]";
    }
}

public class LevelGenerator : MonoBehaviour
{
    public string name = "SetOne";
    //minimum distance between objects
    public float minimumDistance = 7f;

    // Start is called before the first frame update
    void Start()
    {
        List<LON> lons = GenerateLevel();
        //view the level set output
        PrintLevel(lons);
    }

    public List<LON> GenerateLevel()
    {
        List<LON> objects = new List<LON>();

        return objects;
    }

    public List<LON> GenerateRandomPoints(int numberOfElements)
    {
        List<LON> points = new List<LON>();
        float x;
        float y;

        for (int i = 0; i < numberOfElements; i++)
        {
            // The int form of Random.Range is used, so x is a whole number from 3 to 47 and y from
            // 0 to 15.
            x = UnityEngine.Random.Range(3, 48);
            y = UnityEngine.Random.Range(0, 16);
            // If the first roll and five re-rolls all land within minimumDistance of a placed
            // point, the method stops and returns the shorter list built so far.
            int attempts = 5;
            while (!IsValidPosition(points, x, y))
            {
                x = UnityEngine.Random.Range(3, 48);
                y = UnityEngine.Random.Range(0, 16);
                if (attempts == 0)
                {
                    return points;
                }
                attempts--;
            }
            points.Add(new LON(4, x, y));
        }
        return points;
    }

    public List<LON> GenerateRandomPointsInArea(int numberOfElements, float minX, float maxX, float minY, float maxY)
    {
        List<LON> points = new List<LON>();
        float x;
        float y;

        for (int i = 0; i < numberOfElements; i++)
        {
            x = UnityEngine.Random.Range(minX, maxX);
            y = UnityEngine.Random.Range(minY, maxY);
            // No spacing check here; the type is 0 to 4, since the int max is excluded.
            points.Add(new LON(UnityEngine.Random.Range(0, 5), x, y));
        }
        return points;
    }

    public List<LON> GenerateParallelWall(int numberOfMiddleElements, float firstElementX)
    {
        List<LON> objects = new List<LON>();

        objects.Add(new LON(2, firstElementX, 15f)); //First element gets put at top of the screen
        objects.Add(new LON(2, firstElementX + 25, 0f)); //Final element of the wall is configured to be equidistant diagonally from the first element


        // Divides the fixed 25-by-15 diagonal into equal steps. Four middle elements give steps of
        // 5 and 3, placing them at x+5 through x+20 and at y 12, 9, 6 and 3.
        float xSpace = 25f / (1 + numberOfMiddleElements);
        float ySpace = 15f / (1 + numberOfMiddleElements);

        float latestX = firstElementX;
        float latestY = 15f;

        for (int i = 0; i < numberOfMiddleElements; i++)
        {
            latestX = latestX + xSpace;
            latestY = latestY - ySpace;
            objects.Add(new LON(2, latestX, latestY));
        }

        return objects;
    }

    public List<LON> GenerateWall(int numberOfMiddleElements, float firstX, float firstY, float finalX, float finalY)
    {
        List<LON> objects = new List<LON>();
        // Endpoints are added first, so list order is not position order along the wall.
        objects.Add(new LON(2, firstX, firstY));
        objects.Add(new LON(2, finalX, finalY));

        // General form of the parallel wall; zero middle elements yields only the two endpoints.
        float xSpace = (finalX - firstX) / (1 + numberOfMiddleElements);
        float ySpace = (finalY - firstY) / (1 + numberOfMiddleElements);

        float latestX = firstX;
        float latestY = firstY;

        for (int i = 0; i < numberOfMiddleElements; i++)
        {
            latestX = latestX + xSpace;
            latestY = latestY + ySpace;
            objects.Add(new LON(2, latestX, latestY));
        }

        return objects;
    }

    public bool IsValidPosition(List<LON> items, float x, float y)
    {
        foreach (LON item in items)
        {
            // Euclidean distance. A point closer than minimumDistance to any item is rejected, and
            // an empty list accepts every point.
            if (Mathf.Sqrt(Mathf.Pow(item.x - x, 2) + Mathf.Pow(item.y - y, 2)) < minimumDistance)
            {
                return false;
            }
        }
        return true;
    }

    public void PrintLevel(List<LON> items)
    {
        string output = "Set: " + name + "\n-LONS:\n";

        foreach (var item in items)
        {
            output += item.Display() + "\n";
        }

        Debug.Log(output);
    }
}
