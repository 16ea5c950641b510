/*
 * Keeps a grid of cells sized from a text line and draws it once as a Unity terrain with a stepped
 * border, a box collider and black grid lines. After that, each call draws every cell again. Init
 * must run first: before it, setCase throws, getX and getY return 0 and DrawMaps returns false.
 * ZappyClient passes "msz" and "bct" lines to Init and setCase from its reader thread. From
 * UpdateMaps, under the same lock, it calls DrawMaps and then DrawCases only when DrawMaps returns
 * true.
 */
using UnityEngine;
using System;

public class Maps
{
    /// <summary>
    /// Indexed as [x, y]. It is null before Init and after an Init whose side exceeds 50.
    /// </summary>
    private Case[,]     _Case;
    private bool        _isInit;
    /// <summary>
    /// Set after the first full DrawMaps, so the terrain, collider and lines are built only once.
    /// </summary>
    private bool        _Draw;
    
    public Maps()
    {
        _isInit = false;
    }

    public int  getX()
    {
        if (!_isInit)
            return 0;
        return _Case.GetLength(0);
    }

    public int  getY()
    {
        if (!_isInit)
            return 0;
        return _Case.GetLength(1);
    }

    /// <summary>
    /// Needs exactly three space-separated tokens, and the first is not checked. For example, "msz
    /// 10 8" builds a 10 by 8 grid with one new Case per cell. A later call replaces the whole
    /// grid.
    /// </summary>
    public void Init(string str)
    {
        int x, y;
        string[] split = str.Split(' ');

        if (split.Length != 3)
            throw new Exception("Can't Init : Bad format string");

        if (!Int32.TryParse(split[1], out x))
            throw new Exception("Can't Init : Bad format x");

        if (!Int32.TryParse(split[2], out y))
            throw new Exception("Can't Init : Bad format y");

        // A side above 50 leaves _Case null and unfilled, and the draw methods then quit the
        // application.
        if (x > 50 || y > 50)
        {
            _Case = null;
        }
        else
        {
            _Case = new Case[x, y];
        }
        // The null test in the loop condition skips filling when the grid was not allocated.
        for (int i = 0; _Case != null && i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                _Case[i, j] = new Case(i, j);
            }
        }
        _isInit = true;
    }

    /// <summary>
    /// Each call creates a new GameObject with its own material, and this class keeps no reference
    /// to it.
    /// </summary>
    private void    DrawLine(Vector3 start, Vector3 end, Color color)
    {
        GameObject         Line;
        LineRenderer		lineRenderer;

        Line = new GameObject();
        Line.name = "Line maps";
        Line.transform.position = start;
        Line.AddComponent<LineRenderer>();
        lineRenderer = Line.GetComponent<LineRenderer>();
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.material = new Material(Shader.Find("Standard"));
        lineRenderer.material.color = color;
        lineRenderer.receiveShadows = false;
        lineRenderer.SetColors(color, color);
        lineRenderer.SetWidth(0.1f, 0.1f);
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, end);
    }

    public bool DrawMaps(LogoEvents ctx)
    {
        int     width;
        int     height;
        int     j;
        int     z;

        if (!_isInit)
            return (false);
        if (_Draw)
            return (true);
        Terrain terrain = ctx.InstantiateTerrain(0, 0);
        if (_Case == null)
        {
            LogoEvents._ZappyClient.KillGame();
            Application.Quit();
            return false;
        }
        // For a 10 by 8 grid, width = (10 + 2) * 2 = 24 and height = (8 + 2) * 2 = 20, so the
        // requested resolution is 44. The heightmap is then read back at the size the terrain
        // actually reports.
        width = (_Case.GetLength(0) + 2) * 2;
        height = (_Case.GetLength(1) + 2) * 2;
        terrain.terrainData.heightmapResolution = width + height;
        float[,] heights = terrain.terrainData.GetHeights(0, 0, terrain.terrainData.heightmapWidth
            , terrain.terrainData.heightmapHeight);
        for (j = 0; j < width; j++)
        {
            for (z = 0; z < height; z++)
            {
                heights[z, j] = 2f;
            }
        }
        // pas is heightmap rows per unit of width. If 65 rows come back with width 24, pas is
        // about 2.7, so two border rings are written.
        float     pas = (float)heights.GetLength(0) / width;
        // Ring i covers the four edges of the width by height rectangle, inset by i, at height i *
        // 0.5. The outermost ring is 0 and the next is 0.5.
        for (int i = 0; i < (int)pas; i++)
        {
            for (int k = i; k < width - i; k++)
            {
                heights[i, k] = i * 0.5f;
            }
            for (int k = i; k < height - i; k++)
            {
                heights[k, i] = i * 0.5f;
            }
            for (int k = i; k < width - i; k++)
            {
                heights[height - 1 - i, k] = i * 0.5f;
            }
            for (int k = i; k < height - i; k++)
            {
                heights[k, width - 1 - i] = i * 0.5f;
            }
        }
        terrain.terrainData.SetHeights(0, 0, heights);
        Debug.Log(pas);
        terrain.transform.position = new Vector3(-1.5f, -1f, -1.5f);
        terrain.terrainData.size = new Vector3(terrain.terrainData.heightmapWidth
            , 2, terrain.terrainData.heightmapHeight);
        BoxCollider coll = terrain.GetComponent<BoxCollider>();
        // Each cell is 2 units wide. For a 10 by 8 grid this gives size (22, 2, 18) centred at
        // (12, 1, 10).
        coll.size = new Vector3(_Case.GetLength(0) * 2 + 2, 2, _Case.GetLength(1) * 2 + 2);
        coll.center = new Vector3(_Case.GetLength(0) + 2, 1, _Case.GetLength(1) + 2); 
        // n cells need n + 1 lines per axis. The lines sit at y 1.0001, just above 1.
        for (int i = 0; i <= _Case.GetLength(0); i++)
        {
            DrawLine(new Vector3(i * 2, 1.0001f, 0), new Vector3(i * 2, 1.0001f, _Case.GetLength(1) * 2), Color.black);
        }
        for (int i = 0; i <= _Case.GetLength(1); i++)
        {
            DrawLine(new Vector3(0, 1.0001f, i * 2), new Vector3(_Case.GetLength(0) * 2, 1.0001f, i * 2), Color.black);
        }
        _Draw = true;
        return (true);
    }


    /// <summary>
    /// Runs on every call with no drawn flag: each cell draws its resources and changes state each
    /// time.
    /// </summary>
    public void     DrawCases(LogoEvents ctx)
    {

        if (_Case == null)
        {
            LogoEvents._ZappyClient.KillGame();
            Application.Quit();
            return;
        }
        foreach (Case c in _Case)
        {
            c.DrawRes(ctx);
            c.ChangeState();
        }
    }
    
    /// <summary>
    /// Needs ten tokens: the command, x, y and seven more. The text after the first three tokens
    /// and their three trailing spaces goes to setRessource. For example, "bct 3 4 1 0 2 0 0 1 0"
    /// passes "1 0 2 0 0 1 0" to cell [3, 4].
    /// </summary>
    public void     setCase(string str)
    {
        int x, y;
        string[] split = str.Split(' ');

        if (!_isInit)
            throw new Exception("Can't set Case : Maps isn't init");

        if (split.Length != 10)
            throw new Exception("Can't set Case : Bad format string");
        if (!Int32.TryParse(split[1], out x))
            throw new Exception("Can't set Case : Bad format x");
        if (!Int32.TryParse(split[2], out y))
            throw new Exception("Can't set Case : Bad format y");

        // An x or y outside the grid, or a failure inside setRessource, is rethrown with the same
        // prefix as the format errors.
        try
        {
            _Case[x, y].setRessource(
                str.Substring(split[0].Length +
                split[1].Length +
                split[2].Length + 3));
        }
        catch (Exception e)
        {
            throw new Exception("Can't set Case : " + e.Message);
        }
    }
}
