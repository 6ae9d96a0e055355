/*
 * Runs the pause and exit menus, the optional exit buttons and video ads. Escape closes the exit
 * menu if it is open, otherwise the pause menu. If neither is open, it opens the pause menu and
 * calls ShowAd, which shows an ad once Lifter's count of accepted presses passes 50. Link buttons
 * record visits in PlayerPrefs, which Start reads on later launches.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class MenuManager : MonoBehaviour
{
	public static MenuManager Instance;

	public GameObject PauseMenu;
	public GameObject ExitMenu;

	public GameObject[] ExitAltBtns;

	[HideInInspector]
	public int AdScore = 0;

	void Awake ()
	{
		Instance = this;

		Advertisement.Initialize("YOUR_GAME_ID");

	}

	void Start ()
	{
		// Index 0 is always shown. Index 1 appears once the app page key exists, and index 2 once
		// both keys exist. The insta key alone shows only index 0.
		if(PlayerPrefs.HasKey("app-page-visited"))
		{
			if (PlayerPrefs.HasKey("insta-visited"))
			{
				ExitAltBtns[2].SetActive(true);
			}
			else
			{
				ExitAltBtns[1].SetActive(true);
			}
		}
		
		ExitAltBtns[0].SetActive(true);
	}

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (ExitMenu.activeSelf)
			{
				ExitMenu.SetActive(false);
			}
			else if (PauseMenu.activeSelf)
			{
				PauseMenu.SetActive(false);
			}
			else
			{
				PauseMenu.SetActive(true);
				ShowAd();
			}

			AudioManager.Instance.Play("click");
		}
	}

	public void ShowAd()
	{
		// Strictly greater, so 51 accepted presses are needed. The game is saved whether or not an
		// ad plays.
		if(AdScore > 50)
		{
			Advertisement.Show("video");
			AdScore = 0;
		}

		GameManager.Instance.Save();
	}

	public void GotoAppPage()
	{
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.spacesaver");

		AudioManager.Instance.Play("click");

		// Only the key's presence is read, in Start, so the stored value does not matter.
		PlayerPrefs.SetInt("app-page-visited", 1);
	}

	public void GotoInsta()
	{
		Application.OpenURL("http://instagram.com/examplestudio");

		AudioManager.Instance.Play("click");

		PlayerPrefs.SetInt("insta-visited", 1);
	}

	public void GotoDevPage()
	{
		Application.OpenURL("http://play.google.com/store/apps/dev?id=0000000000000000000");

		AudioManager.Instance.Play("click");
	}

	public void Exit()
	{
		Application.Quit();
	}
}
