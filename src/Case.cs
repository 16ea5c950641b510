/*
 * Holds the seven resource counts of one map cell and the RessourceObject visuals that show them.
 * DrawRes lazily builds one visual per resource type and marks the cell as drawn. ChangeState does
 * nothing until that has happened; after that it pushes each count into its visual.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class Case
{
    /// <summary>
    /// The declaration order is the index into _Ressource and into _ResObj.
    /// </summary>
    public enum Ressource { NOURRITURE, LINEMATE, DERAUMERE, SIBUR, MENDIANE, PHIRAS, THYSTAME }

    private int _x;
    private int _y;
	private bool _Draw = false;

	List<RessourceObject> _ResObj = new List<RessourceObject>();

	private int[] _Ressource;

	public Case(int x, int y)
	{
        _Ressource = new int[7];
        _x = x;
		_y = y;
	}

    public int[] getRessource()
    {
        return _Ressource;
    }

    public int getRessource(Ressource res)
    {
        return _Ressource[(int)res];
    }

	public void setRessource(string[] tab)
    {
        int nb = 0;
        // Needs exactly seven tokens; a non-integer throws naming its index, leaving the earlier
        // entries already written.
        if (tab.Length != _Ressource.Length)
            throw new Exception("Can't set Ressource : Bad tab lenght");
        for (int i = 0; i < tab.Length; i++)
        {
            if (int.TryParse(tab[i], out nb))
                _Ressource[i] = nb;
            else
                throw new Exception("Can't set Ressource : Bad value int tab["+ i + "]");
        }
    }

    public void setRessource(string str)
    {
        // Splitting on single spaces turns a doubled space into an empty token, which fails the
        // parse above.
        setRessource(str.Split(' '));
    }
	public void ChangeState()
	{
		if (_Draw == false)
			return;
		for (int i = 0; i < 7; i++)
		{
			RessourceObject ro = _ResObj[i];
			// A model is shown only for a nonzero count, while its label always gets the count.
			ro.ChangeStateObject(_Ressource[i] != 0, _Ressource[i]);
		}
	}

	public void DrawRes(LogoEvents ctx)
	{
		if (_Draw == true)
		return;
		if (_ResObj.Count == 0)
		{
			for (int i = 0; i < 7; i++)
			{
				_ResObj.Add(new RessourceObject((Ressource)i, _x, _y));
				_ResObj[i].InitObject(ctx);
			}
		}
		_Draw = true;
	}
}
