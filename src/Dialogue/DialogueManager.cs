/*
 * A central runner for conversations. Dialogue classes tagged with RegisterDialogueAttribute are
 * found by reflection and stored as factories keyed by their identifier. Starting one by
 * identifier builds a fresh instance, shows the dialogue UI, freezes every player and ticks the
 * dialogue each frame until FinishDialogue ends it and unfreezes them. The manager is a lazily
 * created singleton that also hosts coroutines for dialogue objects, which are ScriptableObjects
 * and have no StartCoroutine of their own. Only one dialogue can be active, and a change of active
 * scene clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dialogue;
using InputSystem.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Dialogue
{
    /// <summary>
    /// Identifier is the key under which LoadDialogues registers the tagged class; a null
    /// identifier is logged as an error and the class is skipped.
    /// </summary>
    public class RegisterDialogueAttribute : Attribute
    {
        public string Identifier { get; private set; }

        public RegisterDialogueAttribute(string identifier)
        {
            Identifier = identifier;
        }
    }
}

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance
    {
        get
        {
            // Lookup order is the cached field, then any DialogueManager already in the scene,
            // then, only in play mode, a new object; outside play mode this can return null.
            if (!_inst)
            {
                _inst = FindObjectOfType<DialogueManager>();
                if (!_inst && Application.isPlaying)
                {
                    Debug.Log("Starting dialoguemanager search...");

                    // there isn't one in the scene - lets make one.
                    // first, get rid of old just in case it was marked
                    var old = GameObject.Find("_DialogueManagerSingleton");
                    if (old)
                    {
                        if(Application.isPlaying) Destroy(old);
                        else DestroyImmediate(old);
                    }
                    // These hide flags keep the generated object out of saved scenes and builds.
                    var go = new GameObject("_DialogueManagerSingleton")
                    {
                        hideFlags = HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor,
                    };
                    _inst = go.AddComponent<DialogueManager>();
                }
            }
            return _inst;
        }
    }

    public GameObject DialogueUI
    {
        get
        {
            // Built once from the Resources prefab and kept hidden until a dialogue starts. Every
            // access also makes sure an EventSystem with an input module exists, since without one
            // the UI receives no pointer or navigation input.
            if (!_dialogueUI)
            {
                _dialogueUI = Instantiate(Resources.Load<GameObject>("Prefabs/DialogueUI/UIDialogue"));
                _dialogueUI.SetActive(false);
            }
            if (!EventSystem.current)
            {
                var go = new GameObject("EventSystem");
                go.AddComponent<EventSystem>();
                go.AddComponent<StandaloneInputModule>();
            }

            return _dialogueUI;
        }
    }

    [SerializeField]
    private GameObject _dialogueUI;
    
    /// <summary>
    /// Dialogue objects use these to run coroutines on the manager, so those coroutines stop if the
    /// manager's object is disabled or destroyed.
    /// </summary>
    public static Coroutine RunCoroutine(IEnumerator coro)
    {
        return Instance.StartCoroutine(coro);
    }

    public static void EndCoroutine(Coroutine coro)
    {
        Instance.StopCoroutine(coro);
    }

    private void noop()
    {
        
    }

    /// <summary>
    /// Reading Instance forces the manager to exist early; noop only gives the getter something to
    /// be called through.
    /// </summary>
    [DelayedLoadMethod(RunOnAssemblyReload = true)]
    private static void initialize()
    {
        // init instance
        Instance.noop();
    }

    

    private static void LoadDialogues()
    {
        // Each tagged type must derive from BaseDialogue and is stored as a factory, so every
        // start gets a new ScriptableObject instance. Dictionary.Add throws if two types share an
        // identifier. For example, FireBossDialogue is stored under "FIREBOSS".
        InitialLoadManager.FindTypesWithAttribute<RegisterDialogueAttribute>((type, attrib) =>
        {
            if (!typeof(BaseDialogue).IsAssignableFrom(type))
            {
                Debug.LogError($"Failed to register C# dialogue type {type.Name}: does not inherit from BaseDialogue");
                return;
            }
            if (attrib.Identifier != null)
            {
                Debug.Log($"Registering C# Dialogue [{attrib.Identifier}] from {type.Name}");
                Dialogues.Add(attrib.Identifier, () => (BaseDialogue) ScriptableObject.CreateInstance(type));
            }
            else
            {
                Debug.LogError($"Failed to register C# dialogue type {type.Name}: no identifier provided");
            }
        });
    }

    /// <summary>
    /// Checks the singleton's Active, not this object's. Active is assigned before OnDialogueStart
    /// runs, so the start hook already sees its dialogue as active. This overload does not freeze
    /// players; the string overload does that after calling here.
    /// </summary>
    public void StartDialogue(BaseDialogue dialogue, PlayerController starter)
    {
        if (Instance.Active != null)
        {
            throw new InvalidOperationException("Attempted to run a dialogue while another was active");
        }
        DialogueUI.SetActive(true);
        SingletonBehavior<DialogueUIManager>.Instance.ResetEverything();
        SingletonBehavior<DialogueUIManager>.Instance.Input = starter.Input;
        Debug.Log($"Starting conversation {dialogue}", this);
        Active = dialogue;
        dialogue.OnDialogueStart();
    }

    public void FinishDialogue()
    {
        // OnDialogueEnd runs before Active is cleared. Every player is unfrozen whether or not
        // this dialogue froze them, and the call does nothing when no dialogue is active.
        if (Active)
        {
            Debug.Log($"Finishing dialogue {Active}");
            Active.OnDialogueEnd();
            DialogueUI.SetActive(false);
            Active = null;
            SingletonBehavior<DialogueUIManager>.Instance.ResetEverything();
            foreach (PlayerController player in PlayerManager.GetAllPlayers())
            {
                player.Input.ShouldFreeze = false;
            }
        }
    }

    private static Dictionary<string, Func<BaseDialogue>> _dialogues;

    /// <summary>
    /// The reflection scan runs only on first access, when the dictionary is still null.
    /// </summary>
    public static Dictionary<string, Func<BaseDialogue>> Dialogues
    {
        get
        {
            if (_dialogues == null)
            {
                _dialogues = new Dictionary<string, Func<BaseDialogue>>();
                LoadDialogues();
            }
            return _dialogues;
        }
    }

    /// <summary>
    /// Text is shown as a choice, and Selected is its callback; the scripts pass closures that
    /// record which choice was picked.
    /// </summary>
    public struct DialogueResponse
    {
        public string Text;
        public Action Selected;
    }

    private static DialogueManager _inst;

    public BaseDialogue Active {
        get => _active;
        private set => _active = value;
    }

    
    [SerializeField]
    private BaseDialogue _active;

    /// <summary>
    /// The first enabled manager claims the singleton slot if it is empty; later ones leave it as
    /// it is.
    /// </summary>
    private void OnEnable()
    {
        if(!_inst) _inst = this;
        SceneManager.activeSceneChanged += SceneChanged;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= SceneChanged;
    }

    private void Update()
    {
        if (Active)
        {
            Active.DialogueUpdate();
        }
    }

    /// <summary>
    /// Drops the active dialogue outright. Unlike FinishDialogue, it does not call OnDialogueEnd,
    /// hide the UI or unfreeze players.
    /// </summary>
    private void SceneChanged(Scene from, Scene to)
    {
        if (!_inst) return;
        _inst.Active = null;
    }

    /// <summary>
    /// Throws EntryPointNotFoundException for an unknown id. Players are frozen only after the
    /// instance overload has set up the UI and started the dialogue, and the new dialogue object is
    /// returned to the caller.
    /// </summary>
    public static BaseDialogue StartDialogue(string id, PlayerController starter)
    {
        if (Instance.Active != null)
        {
            throw new InvalidOperationException("Attempted to run a dialogue while another was active");
        }
        if (Dialogues.ContainsKey(id))
        {
            var d = Dialogues[id]();
            Instance.StartDialogue(d, starter);
            foreach (PlayerController player in PlayerManager.GetAllPlayers())
            {
                player.Input.ShouldFreeze = true;
            }
            return d;
        }
        else
        {
            throw new EntryPointNotFoundException($"Could not find dialogue with name {id}");
        }
    }
    
    public IEnumerator ShowText(string text)
    {
        yield return SingletonBehavior<DialogueUIManager>.Instance.DisplayText(text);
    }

    public IEnumerator ShowResponses(params DialogueResponse[] responses)
    {
        yield return SingletonBehavior<DialogueUIManager>.Instance.DisplayResponses(responses);
    }

    /// <summary>
    /// Broadcasts a named event with any payload; when there are no subscribers the call does
    /// nothing.
    /// </summary>
    public event Action<string, object> OnDialogueEvent;
    
    public void FireDialogueEvent(string name, object obj)
    {
        OnDialogueEvent?.Invoke(name, obj);
    }
}
