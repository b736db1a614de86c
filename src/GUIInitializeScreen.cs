/*
 * Drives the first screen. On start it loads a client setting asset from Resources and fills the
 * ID field from it. When the user asks to initialize, it writes the typed ID back into that asset
 * and runs the backend initialization as a coroutine. While the request is pending, the button is
 * hidden, the field is locked and the loading indicator shows; afterwards the controls are
 * restored. On success this screen is hidden and either the main screen or the login screen is
 * shown, depending on whether a user is already logged in.
 */
using System;
using System.Collections;
using Nornevia.Backbone.Core;
using UnityEngine;
using UnityEngine.UI;

public class GUIInitializeScreen : GUIScreen
{
    /// <summary>
    /// Stays null when the asset is missing; in that case Start hides the initialize button and
    /// returns before filling the ID field.
    /// </summary>
    private BackboneClientSetting demoSetting;

    [SerializeField] private InputField clientIdInput;

    [SerializeField] private Button initializeButton;

    [SerializeField] private GUIErrorController errorController;

    [SerializeField] private GameObject loadingIndicator;

    [SerializeField] private GUILoginScreen loginScreen;
    
    [SerializeField] private GUIMainScreen mainScreen;

    private void Start()
    {
        errorController.HideError();
        initializeButton.gameObject.SetActive(true);
        clientIdInput.interactable = true;
        loadingIndicator.SetActive(false);

        // Resources.Load returns null when no asset of this type and name exists under a Resources
        // folder.
        demoSetting = Resources.Load<BackboneClientSetting>("BackboneClientSetting_demo");
        if (demoSetting == null)
        {
            initializeButton.gameObject.SetActive(false);
            errorController.ShowError(
                "Client setting file is missig. Create BackboneClientSetting in Resource folder named 'BackboneClientSetting_demo'.");
            return;
        }

        clientIdInput.text = demoSetting.gameId;
    }

    public void InitializeClient()
    {
        errorController.HideError();
        // Only an empty field is rejected here; whether the ID is valid is left to the
        // initialization request.
        if(string.IsNullOrEmpty(clientIdInput.text))
        {
            errorController.ShowError(
                "Game client ID cannot be null or empty. Please enter valid game client ID.");
            return;
        }
        
        StartCoroutine(InitializeClientRoutine());
    }

    private IEnumerator InitializeClientRoutine()
    {
        initializeButton.gameObject.SetActive(false);
        loadingIndicator.SetActive(true);
        clientIdInput.interactable = false;

        // The edited ID is written into the loaded asset first, so Initialize receives what the
        // user typed instead of the asset's stored value.
        demoSetting.gameId = clientIdInput.text;
        AsyncOperation<bool> initializeOperation = BackboneManager.Initialize(demoSetting);
        // Yielding suspends the coroutine until the operation completes, so ReturnValue is read
        // only after that.
        yield return initializeOperation;
        // Exceptions raised while reading the result or switching screens are shown as the
        // innermost exception's message and logged in full, so the coroutine still reaches the
        // control restore below.
        try
        {
            if (initializeOperation.ReturnValue)
            {
                gameObject.SetActive(false);
                if (BackboneManager.IsUserLoggedIn)
                {
                    mainScreen.gameObject.SetActive(true);
                }
                else
                {
                    loginScreen.gameObject.SetActive(true);
                }                
            }
            else
            {
                errorController.ShowError("Initialization failed.");
            }
        }
        catch (Exception exception)
        {
            errorController.ShowError(exception.GetBaseException().Message);
            Debug.LogError(exception);
        }

        // Controls are restored on every path, including success, where this screen has already
        // been deactivated.
        initializeButton.gameObject.SetActive(true);
        loadingIndicator.SetActive(false);
        clientIdInput.interactable = true;
    }
}
