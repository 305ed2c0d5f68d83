/*
 * Gives an effect model the texture of the ball row keyed by PrecentBallKey. On init it derives a
 * picture name from that row's prefab path, fetches the matching PNG from the texture pool and
 * sets it on the renderer's shared material. On destroy it unloads the same PNG.
 */
using UnityEngine;
using Dalmevia;

public class AddBallEffect : VEffect
{
    private const string _2DTEXTUREPOOLPATH = "bundle_resources/assets/v2dtextures/";
    private string _picname = string.Empty;

    public AddBallEffect() : base(10010, true, null, null)
    {
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (asyncGameObject != null)
        {
            var renderer = asyncGameObject.GetComponentInChildren<Renderer>(true);
            var rowData = V.SheetData<BallSheetData>().GetRowData(V.ArchiveModule<MArchiveModule>().PrecentBallKey);
            // Strips the prefab prefix and extension, e.g. .../balls/ball_X.prefab becomes X, so
            // the texture path is .../v2dtextures/X.png.
            _picname = rowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_",string.Empty).Replace(".prefab",string.Empty);
            V.Pool<VTexturePool>().GetAsset(_2DTEXTUREPOOLPATH + _picname + ".png", (str, obj, args) =>
            {
                Texture2D main = obj as Texture2D;
                if (obj != null)
                {
                    renderer.sharedMaterial.SetTexture("_MainTex",main);
                }
                else
                {
                    Debug.LogError(".......xxxxxxxxx.......");
                }
            });
        }
        else
        {
            Debug.LogError("出现了一些错误");
        }
    }

    public override void DoDestroy()
    {  
        base.DoDestroy();
        if (!string.IsNullOrEmpty(_picname))
        {
            V.Pool<VTexturePool>().UnLoadAsset(_2DTEXTUREPOOLPATH + _picname + ".png");
        }
        _picname = string.Empty;
    }
}
