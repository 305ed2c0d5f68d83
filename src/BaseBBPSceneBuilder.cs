/*
 * Builds the physics bounds of a play area: a world-space canvas, four box walls around a view
 * rectangle, and a trigger line just below it. Objects entering that trigger are passed to the
 * owning GamingScene through EntityContactFailLine. Create3DCanvas must run before TF3DCanvas is
 * read. Dodestroy tears down whatever was created, and it can run only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Dalmevia;

public class BaseBBPSceneBuilder 
{
    /// <summary>
    /// Set by the first Dodestroy call; a later call only logs an error.
    /// </summary>
    bool _isDodestroyed;

    protected Canvas _3DCanvas;
    BoxCollider2D _leftWall;
    BoxCollider2D _rightWall;
    BoxCollider2D _upWall;
    BoxCollider2D _downWall;

    protected BoxCollider2D _failCheckLine;

    GamingScene _gamingScene;

    public BaseBBPSceneBuilder(GamingScene gamingScene)
    {
        _gamingScene = gamingScene;
    }

    public bool isDodestroyed
    {
        get
        {
            return _isDodestroyed;
        }
    }

    /// <summary>
    /// Throws if Create3DCanvas has not run or Dodestroy has already cleared the canvas.
    /// </summary>
    public Transform TF3DCanvas
    {
        get
        {
            return _3DCanvas.transform;
        }
    }

    public void Create3DCanvas(Camera camera)
    {
        _3DCanvas = new GameObject("3DWorldCanvas").AddComponent<Canvas>();
        _3DCanvas.renderMode = RenderMode.WorldSpace;
        _3DCanvas.worldCamera = camera;
        CanvasScaler can = _3DCanvas.gameObject.AddComponent<CanvasScaler>();
        // Leaves the canvas at one pixel per world unit for dynamically generated UI.
        can.dynamicPixelsPerUnit = 1;
    }

    /// <summary>
    /// Every wall is 0.2 units thick and spans one unit more than the view, so the corners overlap.
    /// Example: with a 6×10 view and offsetY 0, the side walls sit at x = ±3.05, the top wall sits
    /// at y = 5.05, and the bottom wall sits at y = -5.1.
    /// </summary>
    public void CreateRebounceWall(Rect viewRect, float offsetY)
    {
        _failCheckLine = new GameObject("DontHitMe").AddComponent<BoxCollider2D>();
        _failCheckLine.isTrigger = true;
        // The kinematic, zero-gravity, continuous-detection body lets the trigger report fast
        // objects without being moved by physics.
        Rigidbody2D boxRig = _failCheckLine.gameObject.AddComponent<Rigidbody2D>();
        boxRig.gravityScale = 0.0f;
        boxRig.bodyType = RigidbodyType2D.Kinematic;
        boxRig.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        _failCheckLine.gameObject.layer = 10;
        _failCheckLine.size = new Vector2(viewRect.width, 1);
        // The line sits 0.55 units below the view's bottom edge, below the bottom wall. Example:
        // height 10 and offsetY 0 give y = -5.55.
        _failCheckLine.gameObject.transform.position = new Vector2(0, -(viewRect.height / 2 + 0.55f) + offsetY);
        VTrigger2DDivertor trDivertor = _failCheckLine.gameObject.AddComponent<VTrigger2DDivertor>();
        // The divertor forwards this trigger's enter events to the handler at the end of the
        // class.
        trDivertor.onTriggerEnter2D += _failCheck2DDivertor_onTriggerEnter2D;

        _leftWall = new GameObject("LeftWall").AddComponent<BoxCollider2D>();
        _leftWall.size = new Vector2(0.2f, viewRect.height + 1);
        _leftWall.transform.localPosition = new Vector3(-(viewRect.width / 2 + 0.05f), offsetY, 0);
        _leftWall.gameObject.layer = (int)GameLayer.lineup;

        _rightWall = new GameObject("RightWall").AddComponent<BoxCollider2D>();
        _rightWall.size = new Vector2(0.2f, viewRect.height + 1);
        _rightWall.transform.localPosition = new Vector3(viewRect.width / 2 + 0.05f, offsetY, 0);
        _rightWall.gameObject.layer = (int)GameLayer.lineup;

        _upWall = new GameObject("UpWall").AddComponent<BoxCollider2D>();
        _upWall.size = new Vector2(viewRect.width + 1, 0.2f);
        _upWall.transform.localPosition = new Vector3(0, viewRect.height / 2 + 0.05f + offsetY, 0);
        _upWall.gameObject.layer = (int)GameLayer.lineup;

        _downWall = new GameObject("DownWall").AddComponent<BoxCollider2D>();
        _downWall.size = new Vector2(viewRect.width + 1, 0.2f);
        _downWall.transform.localPosition = new Vector3(0, (-(viewRect.height / 2 + 0.1f)) + offsetY, 0);
        // The bottom wall and the fail line use raw layer numbers, while the other walls use
        // GameLayer.lineup.
        _downWall.gameObject.layer = 9;
    }

    public void Dodestroy()
    {
        if (_isDodestroyed)
        {
            Debug.LogError("墙壁已经调用过销毁逻辑了");
            return;
        }
        _isDodestroyed = true;

        if (_3DCanvas != null)
            GameObject.DestroyObject(_3DCanvas.gameObject);
        // Only the canvas field is cleared; the collider fields keep references to destroyed
        // objects, and the null checks below handle that.
        _3DCanvas = null;

        if (_failCheckLine != null)
            GameObject.DestroyObject(_failCheckLine.gameObject);
        if (_leftWall != null)
            GameObject.DestroyObject(_leftWall.gameObject);
        if (_rightWall != null)
            GameObject.DestroyObject(_rightWall.gameObject);
        if (_upWall != null)
            GameObject.DestroyObject(_upWall.gameObject);
        if (_downWall != null)
            GameObject.DestroyObject(_downWall.gameObject);
    }

    /// <summary>
    /// Passes the entering collider through unchanged; the scene decides what to do with it.
    /// </summary>
    private void _failCheck2DDivertor_onTriggerEnter2D(Collider2D obj)
    {
        _gamingScene.EntityContactFailLine(obj);
    }

}
