/*
 * Logs the user out, then loads the LoginScreen scene.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;

public class PeanutsLogoutButton : MonoBehaviour
{
	public void logout()
	{
		AccessControl.Logout();
		SceneNavigator.GoToScene("LoginScreen");
	}
}
