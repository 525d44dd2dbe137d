using UnityEngine;

/// <summary>
/// Base of the stage screen's menus. A menu can open others as its sub menus: the universe menu
/// holds the stage or the UFO menu, the stage menu the ready menu, and the ready menu the item or
/// UFO settings menu. A sub menu gets the first chance at every press that reaches its parent,
/// is disabled and enabled with it, and closes together with it.
/// </summary>
public class Menu_Shared : STEZ_Menu
{
	// The menu that opened this one as its sub menu
	private Menu_Shared mParent;
	// The sub menu opened last
	private STEZ_Menu mSubMenu;

	public Menu_Shared GetParent()
	{
		return mParent;
	}

	/// <summary>
	/// Whether a sub menu is open under this menu; one that is closing counts until it has closed.
	/// </summary>
	public bool IsSubMenu()
	{
		return mSubMenu != null && mSubMenu.IsBoot();
	}

	/// <summary>
	/// Opens iName as a sub menu in place of the current one.
	/// </summary>
	public void BootSubMenu(string iName)
	{
		BootSubMenu(iName, true);
	}

	/// <summary>
	/// Opens iName as a sub menu. With iIsTerminate the current sub menu is closed; without, it is
	/// left open for the caller to close. False when the menu could not be opened: no such menu,
	/// or it is already open or still closing.
	/// </summary>
	public bool BootSubMenu(string iName, bool iIsTerminate)
	{
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

		STEZ_Menu aMenu = aUIManager.GetMenu<STEZ_Menu>(iName, true);
		if (aMenu == null || aMenu.IsBoot()) return false;

		if (iIsTerminate && IsSubMenu())
		{
			mSubMenu.Terminate();
		}

		// The parent is known before the sub menu's BringIn runs.
		Menu_Shared aSharedMenu = aMenu as Menu_Shared;
		if (aSharedMenu != null)
		{
			aSharedMenu.mParent = this;
		}

		// Booted for this menu's object, not as a caller menu: its close is reported by
		// OnDismissFinish, and this menu is not brought in again.
		if (!aUIManager.BootMenu(iName, gameObject)) return false;

		mSubMenu = aMenu;
		OnBootSubMenu(aMenu);
		return true;
	}

	/// <summary>
	/// Sub menus get the first chance at the press. True when the open sub menu handled it.
	/// </summary>
	public bool DispachToSubMenu(STEZ_ButtonAction iButton)
	{
		if (!IsSubMenu()) return false;
		// A closing sub menu takes no more presses.
		if (mSubMenu.IsTerminate()) return false;

		return mSubMenu.OnButtonPressed(iButton);
	}

	/// <summary>
	/// The open sub menu is disabled and enabled together with this menu.
	/// </summary>
	public override void SetEnable(bool iEnable, bool iIsBlind)
	{
		base.SetEnable(iEnable, iIsBlind);
		if (IsSubMenu())
		{
			mSubMenu.SetEnable(iEnable, iIsBlind);
		}
	}

	/// <summary>
	/// The open sub menu closes together with this menu.
	/// </summary>
	public override void Terminate()
	{
		if (IsBoot() && !IsTerminate() && IsSubMenu())
		{
			mSubMenu.Terminate();
		}

		base.Terminate();
	}


	// Protected Methods ---------------------------------------------


	// A sub menu has been opened
	protected virtual void OnBootSubMenu(STEZ_Menu iSubMenu)
	{
	}

	// The sub menu has finished closing
	protected virtual void OnTerminateSubMenu(STEZ_Menu iSubMenu)
	{
	}

	protected override void Awake()
	{
		base.Awake();

		mParent = null;
		mSubMenu = null;
	}


	// Private Methods ---------------------------------------------


	void OnDismissFinish(STEZ_Menu iMenu)
	{
		// Other menus booted for this object (dialogs) and a sub menu already replaced are
		// ignored.
		if (iMenu == null || iMenu != mSubMenu) return;

		mSubMenu = null;
		OnTerminateSubMenu(iMenu);
	}
}
