/*
 * Starts login once shared data has arrived. First launches, and returning players who used social
 * login but are not authenticated, go through SocialLogin; everyone else logs in straight to the
 * backend. Failed backend logins retry every second, and two PlayerPrefs flags hold the launch and
 * social state.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class Startup : MonoSingleton<Startup>
{
	public bool FirstSocialLogin
	{
		set
		{
			PlayerPrefs.SetInt("first_launch", value ? 1 : 0);
			PlayerPrefs.Save();
		}
		get
		{
			// A missing key reads as 1, so a fresh install counts as a first social login.
			return PlayerPrefs.GetInt("first_launch", 1) == 1 ? true : false;
		}
	}
	public bool HasUsedSocial
	{
		set
		{
			PlayerPrefs.SetInt("social_login", value ? 1 : 0);
			PlayerPrefs.Save();
		}
		get
		{
			return PlayerPrefs.GetInt("social_login", 0) > 0 ? true : false;
		}
	}

	public override void OnAwake()
	{
		Shared.OnSharedUpdated += OnSharedLoded;
		Backend.OnLogin += OnLogin;
	}
	void OnDestroy()
	{
		Shared.OnSharedUpdated -= OnSharedLoded;
		Backend.OnLogin -= OnLogin;
	}

		
	void OnSharedLoded()
	{
		// Unsubscribed before logging in so a later OnSharedUpdated does not start a second login.
		Shared.OnSharedUpdated -= OnSharedLoded;
		Login();
	}

	void OnLogin(bool success)
	{

		if (success) {
			Debug.Log("Login ok! User: " + User.Me.GetJsonString(Formatting.None));
		} else {
			Debug.LogError("Backend login failed. Trying again in 1sec...");
			// Retries with no limit, one second apart, through BackendLogin.
			InvokeHelper.Invoke(BackendLogin, 1f);
		}
	}

	public void BackendLogin()
	{
		Debug.Log("Logging in to backend...");
		MonoSingleton<Backend>.Instance.Login(null);
	}

	void Login()
	{
		if (FirstSocialLogin)
		{
			SocialLogin();
			FirstSocialLogin = false;
		}
		else if (HasUsedSocial && !UnityEngine.Social.Active.localUser.authenticated)
		{
			Debug.Log("Login to social because logged in before but not authenticated (or first launch)");
			SocialLogin();
		} else {
			BackendLogin();
		}
	}

	public void SocialLogin (Action<bool> callback = null)
	{
		Debug.LogError("Skipping google login because in Editor/Standalone");
		{
			// Uses the same backend login as BackendLogin but forwards the request's success to
			// the optional callback.
			MonoSingleton<Backend>.Instance.Login((req) => {
				if(callback != null)
					callback(req.IsSuccess);
				return;
			});
		};
	}
}
