/*
 * Asks for four clicks before unlocking every level, counting down in the button text. The fourth
 * click stores an encrypted "unlockall" preference of 1, disables the button, slides it up and
 * raises OnUnlockAll. When the preference is already set, the button shows the unlocked text and
 * cannot be clicked.
 */
using UnityEngine;

public class UnlockAllButton : SPBehavior {
    public TypogenicText buttonText;
    /// <summary>
    /// Counts the remaining confirmation clicks. The first click drops it to 3, and the click that
    /// reaches 0 unlocks.
    /// </summary>
    int clickTimes = 4;

    Collider2D buttonCollider;

    public delegate void UnlockAllDelegate();
    public static event UnlockAllDelegate OnUnlockAll;

    private void Awake()
    {
        buttonCollider = GetComponent<Collider2D>();
        buttonText = GetComponent<TypogenicText>();
    }

    void Start() {
        if (PlayerPrefsUtility.GetEncryptedInt("unlockall", 0) == 0) { //locked
            buttonText.Text = "unlock all\nlevels?";
            buttonText.Size = 12;
        }
        else { //unlocked
            buttonText.Text = "all levels\nunlocked";
            buttonCollider.enabled = false;
            buttonText.Size = 12;
        }
    }

    private void OnMouseDown() {
        AdvanceUnlocking();
    }

    /// <summary>
    /// Nothing changes once the preference reads 1, so extra clicks after unlocking have no effect.
    /// </summary>
    public void AdvanceUnlocking() {
        if (PlayerPrefsUtility.GetEncryptedInt("unlockall", 0) == 0) { //locked
            clickTimes = clickTimes - 1;

            if (clickTimes > 1) { //advancing
                buttonText.Text = "click " + clickTimes + "\n more times\n to confirm.";
                buttonText.Size = 9;
            }
            else if(clickTimes == 1) { //advancing
                buttonText.Text = "click " + clickTimes + "\nmore time\n to confirm.";
                buttonText.Size = 9;
            }
            else if (clickTimes == 0) { //advancing
                // The collider is disabled before the event is raised, so a further click can't
                // start the unlock a second time.
                buttonCollider.enabled = false;
                buttonText.Size = 12;
                buttonText.Text = "unlocking\nlevels...";
                PlayerPrefsUtility.SetEncryptedInt("unlockall", 1);
                StartCoroutine(this.transform.EaseOut(this.transform.localPosition, new Vector3(0f, 15f, 0f), 0.35f));
                OnUnlockAll?.Invoke();
            }
        }
    }

    /// <summary>
    /// Restores the prompt and the full count of four, but only while the levels are still locked.
    /// </summary>
    public void ResetButton() {
        if (PlayerPrefsUtility.GetEncryptedInt("unlockall", 0) == 0) { //locked
            buttonText.Text = "unlock all\nlevels?";
            buttonText.Size = 12;
            clickTimes = 4;
        }
    }
}
