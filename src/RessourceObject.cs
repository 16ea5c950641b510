/*
 * Holds the visual for one resource type on one map cell. InitObject instantiates the matching
 * prefab from LogoEvents at an offset from the cell centre and leaves it inactive. It also builds
 * a floating black count label carrying ItemScript, so the label shows only while Tab or joystick
 * button 1 is held. ChangeStateObject then shows or hides the model and writes the count. Case
 * calls InitObject once per type before any ChangeStateObject.
 */
using System;
using UnityEngine;

class RessourceObject : UnityEngine.Object
{
	Case.Ressource _Type;
	GameObject _Obj;
	GameObject _Nb;
	bool _Init = false;
	private int _x;
	private int _y;

	public RessourceObject(Case.Ressource Type, int x, int y)
	{
		this._Type = Type;
		_x = x;
		_y = y;
	}

	public void ChangeStateObject(bool state, int nb)
	{
		if (_Obj != null)
			_Obj.SetActive(state);
		// _Nb is created only in InitObject, so calling this first throws.
		_Nb.GetComponent<TextMesh>().text = nb.ToString();
	}

	public void InitObject(LogoEvents ctx)
	{
		// The map is read before the _Init check, so even a repeated call needs the map to exist.
		int maxy = LogoEvents._ZappyClient.maps.getY()*2;
		if (_Init == true)
			return;
		// The types ring the cell centre (2x+1, maxy-(2y+1)). For example, on a 5-high map cell
		// (0,0) is centred at (1, 9): MENDIANE sits at (1, 9.5), PHIRAS at (1.5, 9.5), SIBUR at
		// (1.5, 9), THYSTAME at (1.5, 8.5), LINEMATE at (0.5, 8.5) and DERAUMERE at (0.5, 9).
		// NOURRITURE sits at (0.5, 9.5), raised to 1.2.
		switch (_Type)
		{
			case Case.Ressource.NOURRITURE:
				_Obj = UnityEngine.Object.Instantiate(ctx.ChickenObject, new Vector3((_x * 2) - 0.5f + 1, 1.2f, (maxy - ((_y * 2) + 1 - 0.5f))), Quaternion.identity);
				_Obj.name = "NOURRITURE_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			case Case.Ressource.DERAUMERE:
				_Obj = UnityEngine.Object.Instantiate(ctx.EmeraudeObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1 - 0.5f, 1, (maxy - ((_y * 2) + 1)));
				_Obj.name = "DERAUMERE_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			case Case.Ressource.LINEMATE:
				_Obj = UnityEngine.Object.Instantiate(ctx.LinemateObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1 - 0.5f, 1, (maxy - ((_y * 2) + 1 + 0.5f)));
				_Obj.name = "LINEMATE_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			case Case.Ressource.MENDIANE:
				_Obj = UnityEngine.Object.Instantiate(ctx.DiamondObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1, 1, (maxy - ((_y * 2) + 1 - 0.5f)));
				_Obj.name = "MENDIANE_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			case Case.Ressource.PHIRAS:
				_Obj = UnityEngine.Object.Instantiate(ctx.SaphireObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1 + 0.5f, 1, (maxy - ((_y * 2) + 1 - 0.5f)));
				_Obj.name = "PHIRAS_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			case Case.Ressource.SIBUR:
				_Obj = UnityEngine.Object.Instantiate(ctx.RubisObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1 + 0.5f, 1, (maxy - ((_y * 2) + 1)));
				_Obj.name = "SIBUR_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;

			case Case.Ressource.THYSTAME:
				_Obj = UnityEngine.Object.Instantiate(ctx.ThystameObject);
				_Obj.transform.position = new Vector3((_x * 2) + 1 + 0.5f, 1, (maxy - ((_y * 2) + 1 + 0.5f)));
				_Obj.name = "THYSTAME_" + _x + "_" + _y;
				_Obj.SetActive(false);
				break;
			default:
				break;
		}

		// Placed at height 1.5 above the model and tilted 45 degrees; font size 50 at scale 0.1
		// keeps the text sharp but small.
		_Nb = new GameObject("Nb_Object");
		_Nb.transform.position = new Vector3(_Obj.transform.position.x, 1.5f, _Obj.transform.position.z);
		_Nb.transform.Rotate(new Vector3(45, 0, 0));
		_Nb.AddComponent<TextMesh>();
		_Nb.AddComponent<ItemScript>();
		_Nb.GetComponent<TextMesh>().text = "0";
		_Nb.GetComponent<TextMesh>().fontSize = 50;
		_Nb.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		_Nb.GetComponent<TextMesh>().color = Color.black;

		// This guard stops later calls from duplicating the model and label.
		_Init = true;
	}
}
