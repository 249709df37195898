/*
 * A single UI controller, reached through Instance. At startup it shows the loading panel. Proceed
 * then checks the app version for non-owner builds, and AllClear picks the first real panel from
 * the account id saved in PlayerPrefs, loading that account's data first. ShowScreen swaps panels
 * by fading out the old one, with raycasts off until the fade ends. The same object offers the
 * modal, error and loading-screen helpers used across the app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class InterfaceManager : MonoBehaviour
{
        // static instance of InterfaceManager which allows it to be accessed by any other script
        private static InterfaceManager _instance;
        private RectTransform parentTransform;

        // reference to top panel
        public CustomPanel firstPanel;

        public CustomPanel loadingPanel;
        public CustomPanel truePanel;
        public CustomPanel addVetPanel;
        private UnityEngine.UI.GraphicRaycaster raycaster;

        public FadingObject headerGO;
        public FadingObject returnGO;

        public Transform panelsTransform;

        /// <summary>
        /// The panel on screen. During a fade it still points at the old panel until the fade
        /// callback replaces it.
        /// </summary>
        private CustomPanel currentPanel;

        public GameObject loadingModal;

        // Generic Pop-up
        public GenericPopUp genericPopUp;

        // Generic request pop-up    
        public void RequestModal(string title, Action onAccept = null, Action cancelAction = null, string cancelText="Annuler", string acceptText="Valider")
        {
            genericPopUp.DisplayModal(title, onAccept, cancelAction, cancelText, acceptText);
        }

        public bool isOwner = false;

        /// <summary>
        /// The prefab last requested. ShowScreen ignores a request for the same prefab, so a panel
        /// is not rebuilt over itself.
        /// </summary>
        private CustomPanel currentPrefab=null;

        public PrivacyPolicy privacyPolicyPrefab;
        public GameObject updateRequired;

        // Use this for initialization
        void Awake()
            {
            // A later duplicate destroys its own GameObject, so Instance keeps pointing at the
            // first manager.
            if (_instance != null)
                {
                Destroy(gameObject);
                return;
                }
                
            // Makes parsing and formatting use "." as the decimal separator on any device locale,
            // so culture-free calls such as OwnerManager.GetPriceAsFloat read "35.50" as 35.5.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

                // Save the instance
            _instance = this;

            // Get screen info
                parentTransform = GetComponent<RectTransform>();

                raycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
            
            // ShowCustomError and ShowError need an ErrorHandler on this same GameObject.
            errorHandler = GetComponent<ErrorHandler>();

            }

        public static InterfaceManager Instance
            {
            get { return _instance; }
            }


    
        private void Proceed()
            {
            // Check last version
            if(!isOwner)
                {
                // The server version is trimmed and must match exactly; any mismatch offers the
                // update. A failed request falls through to AllClear, so the check does not stop
                // startup.
                GalraVoRequests.GetVersionOSX(version =>
                    {
                        if (version.Trim() == Application.version)
                            {
                            AllClear();
                            }
                        else
                            {
                            Instance.RequestModal("Une mise à jour est disponible", () => 
                            {
                                Application.OpenURL("https://update.example/maj/");
                                // Accepting opens the download page and quits the app; "Ignorer"
                                // continues through AllClear.
                                Application.Quit();
                            }, AllClear, "Ignorer", "Télécharger");
                            }
                    }, x => 
                    {
                        AllClear();
                    });
                }
            else
                {
                AllClear();
                }
            }

        /// <summary>
        /// Only one branch runs. For owner builds a stored ownerId, and otherwise a stored
        /// clinicId, loads that account and opens truePanel. No stored id, or a failed load, opens
        /// firstPanel.
        /// </summary>
        private void AllClear()
            {
            // Check Cache to see if login is on
            if (isOwner && PlayerPrefs.HasKey("ownerId"))
                {
                OwnerManager.Instance.LoadOwnerData(PlayerPrefs.GetInt("ownerId"), delegate 
                {
                    ShowScreen(truePanel, null);
                },delegate(RequestError y)
                    {
                    ShowScreen(firstPanel, null);
                    });
                }
            // Check Cache to see if login is on
            else if (!isOwner && PlayerPrefs.HasKey("clinicId"))
                {
                ClinicManager.Instance.LoadClinicData(PlayerPrefs.GetInt("clinicId"), delegate 
                {
                   
                    if(ClinicManager.Instance.GetVets().Count == 0)
                        {
                        // A clinic with no vets gets the payload true, which ShowScreen passes to
                        // the panel's IPayloadReceiver; a null payload is not delivered.
                        Instance.ShowScreen(truePanel, true /*clinique*/);
                        }
                    else
                        Instance.ShowScreen(truePanel, null);
                },delegate(RequestError y)
                    {
                    ShowScreen(firstPanel, null);
                    });
                }
            else
                {
                ShowScreen(firstPanel, null);
                }
            }

        IEnumerator Start()
            {

            // With no panel on screen yet, the loading panel becomes current at once. Waiting for
            // the end of the frame lets it appear before Proceed starts its requests.
            ShowScreen(loadingPanel,null, false, 0);
            yield return new WaitForEndOfFrame();
                Proceed();
            }

        IEnumerator AskIOSPermissions()
            {
             // Prompts only when webcam access is not already granted, then continues with Proceed
             // whatever the answer.
             if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
                    {
                    yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
                    }
                Proceed();
            }

        public void SeekReturn()
            {
            ShowScreen(currentPanel.returnPanel.GetComponent<CustomPanel>(), null, true);
            }

       public void ShowScreen(CustomPanel prefab, object payload = null, bool isReturn = false, float durationTime=0.5f)
            {
            if (currentPrefab == prefab)
                return;

            currentPrefab = prefab;
            var newPanel = GameObject.Instantiate(prefab, panelsTransform);

            if (payload != null)
                {
                newPanel.GetComponent<IPayloadReceiver>()?.ReceivedPayload(payload);
                }


            if(currentPanel != null)
                {
                // Raycasts stay off until the old panel is destroyed, so no clicks reach either
                // panel during the transition. The new panel is moved first among its siblings so
                // it renders behind the fading one.
                raycaster.enabled = false;
                newPanel.transform.SetAsFirstSibling();
                currentPanel.FadeToZero(durationTime,()=> 
                {
                    Destroy(currentPanel.gameObject);
                    currentPanel = newPanel;
                    raycaster.enabled = true;
                 });

                // Header and return button follow the new panel at once, but only when a panel is
                // replaced; showing the first panel leaves them as they are.
                headerGO?.Activate(newPanel.hasHeader);
                returnGO?.Activate(newPanel.returnPanel != null);
                }
            else
                currentPanel = newPanel;
            }

        ErrorHandler errorHandler = null;
        public void ShowCustomError(string title, string errorCode, string detail)
            {
            errorHandler.DisplayCustomError(title, errorCode, detail);
            }

        public void ShowError(RequestError err)
            {
            errorHandler.DisplayError(err);
            }

        public void ShowLoadingScreen(bool active)
            {
            loadingModal?.SetActive(active);
            }
    }
