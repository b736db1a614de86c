/*
 * Handles login with a nickname. It first checks that the backend is initialized and the nickname
 * is non-empty, then starts a coroutine that locks the form, sends an anonymous login built from
 * the nickname and waits for the result. On success it hides itself and shows the main screen. On
 * a reported error or a thrown exception it shows the message, and either way it unlocks the form
 * afterwards.
 */
using System;
using System.Collections;
using Nornevia.Backbone.User;
using UnityEngine;
using UnityEngine.UI;

public class GUILoginScreen : GUIScreen
{
    [SerializeField] private InputField nicknameInput;

    [SerializeField] private Button loginButton;

    [SerializeField] private GUIErrorController errorController;

    [SerializeField] private GameObject loadingIndicator;

    [SerializeField] private GUIMainScreen mainScreenController;

    private void Start()
    {
        errorController.HideError();
        loginButton.gameObject.SetActive(true);
        nicknameInput.interactable = true;
        loadingIndicator.SetActive(false);
    }

    public void LoginUser()
    {
        errorController.HideError();
        // Initialization is checked before the nickname, so a missing client is reported even when
        // the field is also empty.
        if (!BackboneManager.IsInitialized)
        {
            errorController.ShowError("Client is not initialized, cannot log in.");
            return;
        }

        if (string.IsNullOrEmpty(nicknameInput.text))
        {
            errorController.ShowError(
                "User nickname cannot be null or empty. Please enter valid nickname.");
            return;
        }
        
        StartCoroutine(LoginUserRoutine());
    }

    private IEnumerator LoginUserRoutine()
    {
        loginButton.gameObject.SetActive(false);
        loadingIndicator.SetActive(true);
        nicknameInput.interactable = false;

        // The token is a fixed prefix followed by the nickname, so the same nickname yields the
        // same token on every login.
        string authToken = "1000000000000000000000000000000000000000000000000000000000000001" + nicknameInput.text;
        var loginOperation = BackboneManager.Client.Login(LoginProvider.Anonym(true, nicknameInput.text, authToken));
        yield return loginOperation;
        try
        {
            // A failed login comes back as a result with HasError set rather than as an exception,
            // and its ErrorMessage is shown as is.
            if (!loginOperation.ReturnValue.HasError)
            {
                gameObject.SetActive(false);
                mainScreenController.gameObject.SetActive(true);
            }
            else
            {
                errorController.ShowError(loginOperation.ReturnValue.ErrorMessage);
            }
        }
        catch (Exception exception)
        {
            errorController.ShowError(exception.GetBaseException().Message);
            Debug.LogError(exception);
        }

        // Restored on both paths, so the form is usable when this screen is shown again after a
        // later logout.
        loginButton.gameObject.SetActive(true);
        loadingIndicator.SetActive(false);
        nicknameInput.interactable = true;
    }
}
