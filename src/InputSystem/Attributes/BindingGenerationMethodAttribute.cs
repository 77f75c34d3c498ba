/*
 * Marker attribute with no members, carrying no data of its own.
 */
using System;
using InputSystem.XboxGamepad;
using UnityEngine;

namespace InputSystem.Attributes {
    public class BindingGenerationMethodAttribute : Attribute {

    }
}
