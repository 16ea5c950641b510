/*
 * Owns the shared ZappyClient, which it creates and initialises in Start, and drives the
 * connection screen. While not connected, the logo pulses under the mouse and spins during an
 * attempt, and the input canvas is shown or hidden to match. Once connected, it hides the UI and
 * calls UpdateMaps every frame, passing itself so the map code can reach the prefab fields below.
 * Other scripts read the static client directly, so it is null until this Start has run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LogoEvents : MonoBehaviour
{
    private float _Scale = 1.0f;
    private bool _Zoom = true;

    private bool _MouseIn = false;

    /// <summary>
    /// Set only in Start; read statically by Bot, Egg, MoveCam, PlayersScript and RessourceObject.
    /// </summary>
    public static ZappyClient _ZappyClient = null;

    /// <summary>
    /// Prefabs that RessourceObject instantiates, one per resource type.
    /// </summary>
    public GameObject ChickenObject = null;
    public GameObject RubisObject = null;
    public GameObject SaphireObject = null;
    public GameObject EmeraudeObject = null;
    public GameObject DiamondObject = null;
    public GameObject LinemateObject = null;
    public GameObject ThystameObject = null;

    public GameObject UnityChan = null;
    public GameObject KoKoNuts = null;

    public Text IPAddress = null;
    public Text IPPort = null;
    public GameObject InputCanvas = null;
    public Terrain GrassObject = null;
    public Canvas Ui;

    public Terrain InstantiateTerrain(int x, int y)
    {
        return Instantiate(GrassObject, new Vector3(x, -1, y), new Quaternion());
    }

	public void DestroyObjectOnGame(GameObject obj)
	{
		Destroy(obj);
	}

    void Start()
    {
        Debug.Log("Start !");
        _ZappyClient = new ZappyClient();
        _ZappyClient.InitClient();
    }

    // Appelé lors du survol de la souris
    public void OnMouseEnter()
    {
        _MouseIn = true;
    }

    // Appelé lors du dé-survol de la souris
    public void OnMouseExit()
    {
        _MouseIn = false;
    }

    // Appelé lors du clic
    public void ClickBtn()
    {
        string ip = IPAddress.text;
        string str = IPPort.text;
        int port = 0;

        // If the port text is not an integer, no attempt is made and nothing is reported.
        if (int.TryParse(str, out port))
        {
            _ZappyClient.TryConnect(ip, port);
        }
    }

    void RotatePic()
    {
        // This is -360 degrees per second about z, one full clockwise turn each second.
        transform.Rotate(new Vector3(0, 0, -360) * Time.deltaTime);
    }

    void HeartBeat()
    {
        // The scale swings between 1.0 and 1.5 at 1 unit per second, so each half cycle takes
        // about half a second. The clamp runs before the step, so the scale can overshoot by one
        // frame's delta.
        if (_Zoom)
        {
            if (_Scale > 1.50f)
            {
                _Scale = 1.50f;
                _Zoom = false;
            }
            _Scale += Time.deltaTime * 1.0f;
        }
        else
        {
            if (_Scale < 1.0f)
            {
                _Scale = 1.0f;
                _Zoom = true;
            }
            _Scale -= Time.deltaTime * 1.0f;
        }
        transform.localScale = new Vector3(_Scale, _Scale, _Scale);
    }

    void Update()
    {
        if (_ZappyClient.IsConnected() == false)
        {
            if (_MouseIn == true) HeartBeat();

            if (_ZappyClient.IsConnecting() == true)
            {
                RotatePic();
                InputCanvas.SetActive(false);
            }
            else
            {
                if (InputCanvas.activeInHierarchy == false) InputCanvas.SetActive(true);
            }
            // The UI is re-enabled here if the connection drops.
            if (Ui.enabled == false) Ui.enabled = true;
        }
        else
        {
            if (Ui.enabled == true)
            {
                Ui.enabled = false;
                InputCanvas.SetActive(false);
            }
            // This runs every connected frame, and the map, bots and eggs are drawn through it.
            _ZappyClient.UpdateMaps(this);
        }
    }
}
