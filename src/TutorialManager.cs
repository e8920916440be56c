/*
 * Holds only the TutorialType enum; the class has no fields or methods.
 */
using UnityEngine;

public class TutorialManager {

    public enum TutorialType
    {
        None,
        Basic,
        Other
    }
}
