using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// A mesh of arbitrary polygons, read from Wavefront OBJ text ("v x y z" and "f a b c ..." lines).
public class ComplexPolygonMesh
{
    public List<Vector3> vertices = new List<Vector3>();
    public List<int[]> faces = new List<int[]>();

    public void loadFromObjString(string obj)
    {
        vertices.Clear();
        faces.Clear();
        foreach (string rawLine in obj.Split('\n'))
        {
            string[] parts = rawLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;

            if (parts[0] == "v" && parts.Length >= 4)
            {
                vertices.Add(new Vector3(parseFloat(parts[1]), parseFloat(parts[2]), parseFloat(parts[3])));
            }
            else if (parts[0] == "f")
            {
                var face = new int[parts.Length - 1];
                for (int i = 1; i < parts.Length; i++)
                {
                    // "a", "a/t" or "a/t/n": 1-based, negative counts back from the last vertex.
                    int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                    face[i - 1] = index > 0 ? index - 1 : vertices.Count + index;
                }
                faces.Add(face);
            }
        }
    }

    private static float parseFloat(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
