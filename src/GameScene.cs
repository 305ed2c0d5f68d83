/*
 * Base scene that keeps a table of cameras keyed by type and a list of effect entities. Each
 * update, fixed update, late update and GUI call runs the base scene's step first and then
 * forwards to them. Enter loads one scene sheet row and makes sure a GamingCamera exists, reusing
 * one kept from an earlier entry. Effects join through AddEffect and are dropped during DoUpdate
 * once they report destroyed.
 */
using System;
using System.Collections.Generic;
using Dalmevia;

public abstract class GameScene : VScene
{
	protected SceneRowData _sceneRowData;

	/// <summary>
	/// Keyed by camera type, so there is at most one camera per type.
	/// </summary>
	protected Dictionary<Type, VCamera> _type2LCameraDict = new Dictionary<Type, VCamera>();

	protected List<VEffect> _allEffectEntity = new List<VEffect>();

	public Dictionary<Type, VCamera> ICameraDict => _type2LCameraDict;

	public SceneRowData sceneRowData => _sceneRowData;

	public override bool Enter(VSceneLoader loader, params object[] args_)
	{
		if (base.Enter(loader, args_))
		{
			_sceneRowData = V.SheetData<SceneSheetData>().GetRowData(10001);
			if (!_type2LCameraDict.ContainsKey(typeof(GamingCamera)))
			{
				_type2LCameraDict.Add(typeof(GamingCamera), null);
			}
			if (_type2LCameraDict[typeof(GamingCamera)] == null)
			{
				_type2LCameraDict[typeof(GamingCamera)] = new GamingCamera(this, null);
			}
			return true;
		}
		return false;
	}

	public override void DoUpdate()
	{
		base.DoUpdate();
		// Cameras are updated before effects each frame.
		foreach (VCamera value in _type2LCameraDict.Values)
		{
			value.DoUpdate();
		}
		int i = 0;
		for (int count = _allEffectEntity.Count; i < count; i++)
		{
			if (_allEffectEntity[i].isDestroyed)
			{
				_allEffectEntity.RemoveAt(i);
				i--;
				count--;
			}
			else
			{
				_allEffectEntity[i].DoUpdate();
			}
		}
	}

	public override void DoFixedUpdate()
	{
		base.DoFixedUpdate();
		foreach (VCamera value in _type2LCameraDict.Values)
		{
			value.DoFixedUpdate();
		}
	}

	public override void DoLateUpdate()
	{
		base.DoLateUpdate();
		foreach (VCamera value in _type2LCameraDict.Values)
		{
			value.DoLateUpdate();
		}
	}

	public T GetCamera<T>() where T : VCamera
	{
		Type typeFromHandle = typeof(T);
		foreach (VCamera value in _type2LCameraDict.Values)
		{
			// Returns the first camera whose type is T or derives from it, or null when none
			// matches.
			if (value.GetType().IsSubclassOf(typeFromHandle) || value.GetType() == typeFromHandle)
			{
				return (T)value;
			}
		}
		return null;
	}

	public void AddEffect(VEffect effect)
	{
		if (!_allEffectEntity.Contains(effect))
		{
			_allEffectEntity.Add(effect);
		}
	}

	public void RemoveEffect(VEffect effect)
	{
		if (_allEffectEntity.Contains(effect))
		{
			_allEffectEntity.Remove(effect);
		}
	}

	/// <summary>
	/// Only live effects are asked to destroy themselves. Entries stay in the list until DoUpdate
	/// sees isDestroyed and removes them.
	/// </summary>
	protected void DestroyAllEffect()
	{
		int i = 0;
		for (int count = _allEffectEntity.Count; i < count; i++)
		{
			if (!_allEffectEntity[i].isDestroyed)
			{
				_allEffectEntity[i].DoDestroy();
			}
		}
	}

	public override void DoOnGUI()
	{
		base.DoOnGUI();
		foreach (KeyValuePair<Type, VCamera> item in _type2LCameraDict)
		{
			item.Value.DoOnGUI();
		}
	}
}
