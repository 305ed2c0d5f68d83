/*
 * Base for grid entities that load a prefab asynchronously. It keeps the row and column, the
 * owning scene and that scene's gaming camera, and supplies a BounceEntityMachine. It caches the
 * prefab's SpriteRenderer on init and clears it on cleanup. SaveData and UpdateRowState are empty
 * hooks for subclasses.
 */
using UnityEngine;
using Dalmevia;
public class BounceEntity:VAsyncGameObject
{
    protected int _row;
    protected int _column;

    private GameScene _ownerScene;
    private GamingCamera _gamingCamera;
    private SpriteRenderer _spriteRender;

    public BounceEntity(int row, int column, GameScene scene)
        : base(V.Pool<VPrefabPool>(), null)
    {
        _ownerScene = scene;
        _row = row;
        _column = column;
        if(scene != null)
        {
            // With a null scene the camera stays null.
            _gamingCamera = scene.GetCamera<GamingCamera>();
        }
        transform.gameObject.layer = 0;
    }

    public virtual int row
    {
        get { return _row; }
    }

    public virtual int column
    {
        get{return _column;}
    }

    public GameScene ownerScene
    {
        get { return _ownerScene; }
    }

    public GamingCamera gamingCamera
    {
        get {return _gamingCamera;}
    }

    public SpriteRenderer spriteRenderer
    {
        get { return _spriteRender; }
    }

    protected override void CleanGameObject()
    {
        _spriteRender = null;
        base.CleanGameObject();
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (asyncGameObject != null)
        {
            // spriteRenderer is null before this runs and after CleanGameObject, which is why
            // callers test it.
            _spriteRender = asyncGameObject.GetComponent<SpriteRenderer>();
        }
    }

    protected override VGameObjectMachine CreateMachine()
    {
        return new BounceEntityMachine(this);
    }

    public virtual void SaveData(int key, int currentScore)
    {
        // elective override...
        return;
    }

    public virtual void UpdateRowState()
    {
        // elective override...
        return;
    }
}
