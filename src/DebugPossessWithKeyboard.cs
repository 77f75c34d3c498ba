/*
 * Lets a developer hold Alt and press Key to swap this object between boss AI and keyboard
 * control. While the keyboard is in charge, the AI's state machine is parked in HeldMachine, and
 * it is handed to a fresh AI controller when switching back.
 */
using System;
using AI;
using InputSystem.Components;
using UnityEngine;

public class DebugPossessWithKeyboard : MonoBehaviour
{
    public KeyCode Key = KeyCode.P;
    [NonSerialized]
    public BossAIStateMachine HeldMachine;
    [NonSerialized]
    public InputComponent Spawned;

    private void Update()
    {
        if (Input.GetKeyDown(Key))
        {
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                // Destroy takes effect at the end of the frame, after which Spawned tests false,
                // so the next press takes the other branch.
                if (Spawned)
                {
                    Destroy(Spawned);
                    var aiInput = gameObject.AddComponent<BossInputController>();
                    aiInput.ReplaceMachine(HeldMachine);
                }
                else
                {
                    var aiInput = GetComponent<BossInputController>();
                    if (aiInput)
                    {
                        HeldMachine = aiInput.Machine;
                        Destroy(aiInput);
                    }
                    
                    Spawned = gameObject.AddComponent<KeyboardInputComponent>();
                }
            }
        }
    }
}    
