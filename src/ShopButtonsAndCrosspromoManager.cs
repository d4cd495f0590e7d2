/*
 * Lays out bird-shop buttons in a grid and manages four cross-promo characters that are granted
 * when their matching app is installed. Configuration calls InitCrosspromoCharacters to set each
 * slot's app id and enabled flag. InitializeShop then positions buttons once: the first normal
 * button, then enabled cross-promo buttons, the remaining normal buttons and finally disabled
 * cross-promo buttons. Slot i corresponds to bird id cpToId[i]. OpenCPAppPage raises a flag so the
 * next OpenBirdsShop polls for installs until a grant happens or the shop closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopButtonsAndCrosspromoManager : MonoBehaviour
{
	public Transform[] normalButtons;
	public Transform[] cpButtons;
	public GameObject[] cpComingSoonMasks;

	bool shopInitialized;

	public Vector3 firstLeftDownButtonLocalPosition = new Vector3(-4.8f, -9.6f, 0.2f);
	public float xDelta = 4.8f;
	public float yDelta = 3.4f;
	public int linesCount = 4;
	
	//ID и строки сразу связаны
	string[] specialAppIdStrings = new string[]{"com.valtaro.JungleJump", "com.valtaro.Spider", "com.valtaro.RunningCircles", "com.valtaro.CopsAndRobbers"};
	
	/// <summary>
	/// characterUnlocked, specialAppIdStrings, cpToId, cpButtons and cpComingSoonMasks all share
	/// the slot index, so cpButtons may hold at most four entries.
	/// </summary>
	bool[] characterUnlocked = new bool[4];
	int[] cpToId = new int[]{28, 29, 30, 31};

	public void InitializeShop()
	{
		if(shopInitialized)
			return;
		shopInitialized = true;
		
		InitButtonsPositions();
	}
	
	/// <summary>
	/// Fills columns bottom to top: column = index / linesCount, row = index % linesCount. With the
	/// defaults, index 5 gives column 1, row 1, which is (0, -6.2, 0.2).
	/// </summary>
	private Vector3 GetItemPosition(int index)
	{
		if(index == 0)
			return firstLeftDownButtonLocalPosition;
		
		Vector3 localPositionResult = firstLeftDownButtonLocalPosition;
		localPositionResult.x += xDelta*(index/linesCount);
		localPositionResult.y += yDelta*(index%linesCount);
		return localPositionResult;
	}

	void InitButtonsPositions()
	{
		int index = 0;
		// The index counter is shared by all loops so each button gets the next free grid cell.
		normalButtons[0].localPosition = GetItemPosition(index++);

		for(int i = 0; i < cpButtons.Length; i++)
		{
			if(characterUnlocked[i])
			{
				cpButtons[i].localPosition = GetItemPosition(index++);
				cpComingSoonMasks[i].SetActive( false );
			}
			else
			{
				cpComingSoonMasks[i].SetActive( true );
			}
		}

		for(int i = 1; i < normalButtons.Length; i++)
		{
			normalButtons[i].localPosition = GetItemPosition(index++);
		}
		for(int i = 0; i < cpButtons.Length; i++)
		{
			if(!characterUnlocked[i])
			{
				cpButtons[i].localPosition = GetItemPosition(index++);
			}
		}

		UpdateCrosspromoButtons();
	}
	
	/// <summary>
	/// id is the slot index 0–3, not a bird id. Comparison ignores case; any value other than
	/// "true" disables the slot. Must run before InitializeShop, which lays out only once.
	/// </summary>
	public void InitCrosspromoCharacters(int id, string name, string appId, string boolString)
	{
		if(PluginManager.IsInReview())
			boolString = "FALSE";
		specialAppIdStrings[ id ] = appId;
		characterUnlocked[ id ] = boolString.ToUpper() == "TRUE";
	}

	/// <summary>
	/// Linear search from bird id to slot index; -1 means the bird is not a cross-promo character.
	/// </summary>
	private int GetCPCharacterIndexFromBirdId(int id)
	{
		Debug.Log("GetCPCharacterIndexFromBirdId " + id);
		for(int i = 0; i < cpToId.Length; i++)
		{
			if(cpToId[i] == id)
			{
				Debug.Log("return " + i);
				return i;
			}
		}
		Debug.Log("return -1");
		return -1;
	}

	public bool IsCPCharacter(int id)
	{
		Debug.Log("IsCPCharacter: id = " + id + ", return " + (GetCPCharacterIndexFromBirdId( id ) != -1));
		return GetCPCharacterIndexFromBirdId( id ) != -1;
	}
	
	/// <summary>
	/// Non-cross-promo birds are always treated as enabled.
	/// </summary>
	public bool IsCPEnabledInConfig(int id)
	{
		Debug.Log("IsCPEnabledInConfig: id = " + id + ", return " + (GetCPCharacterIndexFromBirdId( id ) == -1 || characterUnlocked[ GetCPCharacterIndexFromBirdId( id ) ]));
		int indexCP = GetCPCharacterIndexFromBirdId( id );
		if(indexCP != -1)
			return characterUnlocked[ indexCP ];
		
		return true;
	}
	
	public bool IsCPAppInstalled(int indexCP)
	{
		Debug.Log("IsCPAppInstalled: indexCP = " + indexCP);
		// Short-circuit skips the install check for disabled slots.
		return characterUnlocked[ indexCP ] && PluginManager.AppIsInstalled( specialAppIdStrings[ indexCP ] );
	}

	bool needToCheckAppInstalled = false;

	public void OpenCPAppPage(int birdId)
	{
		Debug.Log("OpenCPAppPage: birdId = " + birdId);
		
		int indexCP = GetCPCharacterIndexFromBirdId( birdId );
		if(indexCP != -1 )
		{
			// Makes the next OpenBirdsShop start polling, since the player may install the app
			// from the store page.
			needToCheckAppInstalled = true;
			PluginsBinding.Instance.DisplayAppInStore(specialAppIdStrings[ indexCP ]);
		}
		else
		{
			Debug.LogWarning("Assertion error: OpenCPAppPage: " + birdId + ", indexCP = " + indexCP);
		}
	}
	
	public void UpdateCrosspromoButtons()
	{
		//cpToId[ i ] - id персонажа 28..31
		for(int i = 0; i < cpButtons.Length; i++)
		{
			Debug.Log
			(
				"UpdateCrosspromoButtons: i = " + i 
				+ ", characterUnlocked[i] = " + characterUnlocked[i] 
				+ ", GameScript.Instance.GetButtonState(cpToId[ i ]) = " + 
				GameScript.Instance.GetButtonState(cpToId[ i ]) 
				+ ", IsCPAppInstalled( i ) = " + 
				IsCPAppInstalled( i )
			);

			if(characterUnlocked[i])
			{
				cpComingSoonMasks[i].SetActive(false);
				// Grants the character once its app is detected and it is not yet owned.
				if(!GameScript.Instance.GetButtonState(cpToId[ i ])
				   && IsCPAppInstalled( i )) 
					GameScript.Instance.TryBuyBird(cpToId[ i ]);
			}
			else
				cpComingSoonMasks[i].SetActive(true);
		}
	}
	
	public void OpenBirdsShop()
	{
		if (needToCheckAppInstalled)
			StartCoroutine("CheckAppsInstalled");
	}
	
	public void CloseBirdsShop()
	{
		StopCoroutine("CheckAppsInstalled");
	}
	
	/// <summary>
	/// One pass takes about 0.1 s per slot plus 1 s, about 1.4 s for four slots. The loop repeats
	/// while needToCheckAppInstalled holds; a grant clears it, so polling ends after the pass that
	/// finds an install.
	/// </summary>
	IEnumerator CheckAppsInstalled()
	{
		do
		{
			for(int i = 0; i < cpButtons.Length; i++)
			{
				if(!GameScript.Instance.GetButtonState(cpToId[ i ]) && IsCPAppInstalled( i )) 
				{
					needToCheckAppInstalled = false;
					GameScript.Instance.TryBuyBird(cpToId[ i ]);
				}
				yield return new WaitForSeconds(0.1f);
			}
		
			yield return new WaitForSeconds(1f);
			
			if(Logger.DEBUG)
				Debug.Log("CheckAppsInstalled");
		}
		while(needToCheckAppInstalled);
	}

}
