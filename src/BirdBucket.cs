/*
 * Keeps a tray of StaffBird objects lined up beside a staff at the top or bottom of the page, and
 * slides the tray between a visible spot, a tucked-away tab spot and a flight spot. EnableBucket
 * starts a per-frame mouse listener that shows the tray when the pointer nears the page edge and
 * hides it when the pointer moves back. GameManager events switch it into flight mode, which
 * pauses that listener, and back out again on staff setup. birdList holds the live left-to-right
 * order, and refBirdsList holds the snapshot that OnFullReset restores. Every bird's slot is
 * computed from its list index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdBucket : SPBehavior {
    public Staff staff;
    [SerializeField] public Staff.StaffPagePosition staffPosition;
    public SpriteRenderer bucketSprite;

    public List<StaffBird> BirdList { get { return birdList; } }
    List<StaffBird> birdList = new List<StaffBird>();
    public List<StaffBird> refBirdsList = new List<StaffBird>();

    /// <summary>
    /// For the top staff the flight spot (5.5) lies above the tab spot (4.65), which lies above the
    /// visible spot (3.7), so hiding and flight both move the tray further off the top edge.
    /// </summary>
    Vector3 topBucketVisiblePosition = new Vector3(0f, 3.7f, 0f);
    Vector3 topBucketTabPosition = new Vector3(0f, 4.65f, 0f);
    Vector3 topBucketFlightPosition = new Vector3(0f, 5.5f, 0f);

    /// <summary>
    /// For the bottom staff the order is reversed: visible -2.35, tab -3.15 and flight -3.7, each
    /// further below the last.
    /// </summary>
    Vector3 bottomBucketVisiblePosition = new Vector3(0f, -2.35f, 0f);
    Vector3 bottomBucketTabPosition = new Vector3(0f, -3.15f, 0f);
    Vector3 bottomBucketFlightPosition = new Vector3(0f, -3.7f, 0f);

    /// <summary>
    /// Slot i sits at x = -4.5 + i * birdDist, so with birdDist 1.0 the fourth bird (index 3) lands
    /// at x = -1.5.
    /// </summary>
    Vector3 startSpot = new Vector3(-4.5f, -0.5f, 0f);
    float birdDist = 1.0f;
    /// <summary>
    /// Local height of the bird row, set by SetBucketPosition: -0.5 for a top staff and 0.4 for a
    /// bottom one.
    /// </summary>
    float yPos = -0.5f;

    /// <summary>
    /// Guards EnableBucket so only one mouse listener runs, and gates every GameManager handler
    /// below.
    /// </summary>
    bool bucketEnabled;

    /// <summary>
    /// Lets the mouse listener start each show or hide slide once per crossing, instead of
    /// restarting it every frame.
    /// </summary>
    bool showingBucket;
    public bool ShowingBucket {
        get { return showingBucket; }
        set { showingBucket = value; }
    }

    bool enableMouseListening;

    /// <summary>
    /// While true, the mouse listener idles, so pointer moves can't pull the tray out of its flight
    /// position.
    /// </summary>
    bool flightActive;

    private CoroutineController mouseListenerController;

    private void OnEnable() {
        GameManager.OnStaffSetup += OnStaffSetup;
        GameManager.OnFullReset += OnFullReset;
        GameManager.OnStartFlight += OnStartFlight;
    }

    private void OnDisable() {
        GameManager.OnStaffSetup -= OnStaffSetup;
        GameManager.OnFullReset -= OnFullReset;
        GameManager.OnStartFlight -= OnStartFlight;
        // Deactivation ends the mouse listener, so the next EnableBucket must start a new one.
        bucketEnabled = false;
    }

    /// <summary>
    /// Ends flight mode, which resumes mouse listening, and asks for the tray to slide to its tab
    /// spot after a 0.5 second delay.
    /// </summary>
    private void OnStaffSetup() {
        if (bucketEnabled) {
            flightActive = false;
            StartCoroutineWithDelay("HideBirdBucket", 0.5f);
        }
    }

    /// <summary>
    /// Rebuilds the live list from the last OrganizeBucket snapshot, so birds taken out during play
    /// return to their original order and slots.
    /// </summary>
    private void OnFullReset() {
        if (bucketEnabled) {
            birdList.Clear();
            for (int i = 0; i < refBirdsList.Count; i++) {
                birdList.Add(refBirdsList[i]);
            }
            OrganizeBucket();
        }
    }

    /// <summary>
    /// Show and hide are stopped first so neither one keeps lerping the transform against the
    /// flight slide. The coroutines are started by name because Unity's StopCoroutine(string) only
    /// stops coroutines that were started by name.
    /// </summary>
    private void OnStartFlight() {
        if (bucketEnabled) {
            flightActive = true;
            StopCoroutine("HideBirdBucket");
            StopCoroutine("ShowBirdBucket");
            StartCoroutine("SlideFlightBirdBucket");
        }
    }

    void Awake() {
        bucketSprite = GetComponent<SpriteRenderer>();
    }

    void Start() {}

    /// <summary>
    /// Snaps the tray to its visible spot with no animation. A bottom staff gets a sprite flipped
    /// on both axes and a higher row height. Any other page position leaves the transform and yPos
    /// as they were.
    /// </summary>
    public void SetBucketPosition(Staff s) {
        staff = s;
        staffPosition = staff.staffPagePosition;
        switch (staffPosition) {
            case Staff.StaffPagePosition.PageTop:
                transform.localPosition = topBucketVisiblePosition;
                if (bucketSprite) {
                    bucketSprite.flipX = false;
                    bucketSprite.flipY = false;
                }
                yPos = -0.5f;
                break;
            case Staff.StaffPagePosition.PageBottom:
                transform.localPosition = bottomBucketVisiblePosition;
                if (bucketSprite) {
                    bucketSprite.flipX = true;
                    bucketSprite.flipY = true;
                }
                yPos = 0.4f;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Appends the bird without placing it, so the bird keeps its position until OrganizeBucket
    /// lays out the whole row.
    /// </summary>
    public void AddBird(StaffBird b) {
        birdList.Add(b);
        b.EnableBirdBucket(this);
    }

    /// <summary>
    /// Re-parents every bird to the tray, places it in the slot for its index and takes a fresh
    /// snapshot into refBirdsList. A later OnFullReset restores this order.
    /// </summary>
    public void OrganizeBucket() {
        Debug.Log("organzing bucket");
        refBirdsList.Clear();
        for (int i = 0; i < birdList.Count; i++) {
            refBirdsList.Add(birdList[i]);
            birdList[i].transform.parent = transform;
            birdList[i].transform.localPosition = new Vector3(startSpot.x + (i) * birdDist, yPos, startSpot.z);
            birdList[i].BucketSetup();
        }
    }

    public void PlaceInBucket(StaffBird b) {
        // The bird leaves its row (it may keep the row as a reference for when it comes out).
        if (b.MusicRow != null) b.MusicRow.RemoveBirdFromRow(b);
        // A bird not yet in the list goes to the next free slot on the right. For example, with 2
        // birds present it lands at x = -4.5 + 2 * 1.0 = -2.5.
        if (!birdList.Contains(b)) {
            b.transform.parent = transform;
            b.transform.localPosition = new Vector3(startSpot.x + (birdList.Count) * birdDist, yPos, startSpot.z);
            birdList.Add(b);
        }
        // A bird that was already listed is snapped back to the slot for its current index.
        if (birdList.Contains(b)) {
            b.transform.localPosition = new Vector3(startSpot.x + ((birdList.IndexOf(b)) * birdDist), yPos, startSpot.z);
        }
    }

    /// <summary>
    /// Only the birds after the removed one move, each one slot to the left. Removing index 1 of
    /// four birds moves the former indices 2 and 3 to x = -3.5 and -2.5.
    /// </summary>
    public void RemoveFromBucket(StaffBird b) {
        int indexFrom = birdList.IndexOf(b);
        birdList.Remove(b);

        for (int i = indexFrom; i < birdList.Count; i++) {
            birdList[i].transform.localPosition = new Vector3(startSpot.x + (i) * birdDist, yPos, startSpot.z);
        }
    }

    /// <summary>
    /// The controller returned by StartCoroutineEx is kept so DisableBucket can stop this
    /// particular listener.
    /// </summary>
    public void EnableBucket() {
        if(!bucketEnabled) {
            Debug.Log("Enabling Bucket");
            bucketEnabled = true;

            if (bucketSprite) {
                bucketSprite.enabled = true;
            }

            if (GetComponent<Collider>()) {
                GetComponent<Collider>().enabled = true;
            }

            enableMouseListening = true;
            this.StartCoroutineEx(MouseListeningRoutine(), out mouseListenerController);
        }
    }

    /// <summary>
    /// Both lists are emptied even when the bucket was never enabled, so no OnFullReset snapshot
    /// survives a disable.
    /// </summary>
    public void DisableBucket() {
        if (bucketSprite) { bucketSprite.enabled = false; }
        birdList.Clear();
        refBirdsList.Clear();
        if (bucketEnabled) {
            bucketEnabled = false;
            mouseListenerController.Stop();
            
            if (bucketSprite) {
                bucketSprite.enabled = false;
            }

            if (GetComponent<Collider>()) {
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Each frame lerps from the current position toward the target with a t that grows by 0.75 *
    /// smoothDeltaTime. The tray therefore moves fast at first and then slows, and the loop ends
    /// after about 1.33 seconds. The last step uses a t just under 1, so the tray ends at or very
    /// near the target. The hide and flight slides use the same scheme.
    /// </summary>
    IEnumerator ShowBirdBucket() {
        float t = 0.0f;

        switch (staffPosition) {
            case Staff.StaffPagePosition.PageTop:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, topBucketVisiblePosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            case Staff.StaffPagePosition.PageBottom:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, bottomBucketVisiblePosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            default:
                break;
        }
    }

    IEnumerator HideBirdBucket() {
        float t = 0.0f;

        switch (staffPosition) {
            case Staff.StaffPagePosition.PageTop:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, topBucketTabPosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            case Staff.StaffPagePosition.PageBottom:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, bottomBucketTabPosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            default:
                break;
        }
    }

    IEnumerator SlideFlightBirdBucket() {
        float t = 0.0f;

        switch (staffPosition) {
            case Staff.StaffPagePosition.PageTop:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, topBucketFlightPosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            case Staff.StaffPagePosition.PageBottom:
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, bottomBucketFlightPosition, t);
                    t += (Time.smoothDeltaTime * 0.75f);
                    yield return null;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs once per frame until enableMouseListening is cleared or the controller is stopped. Top
    /// staff: the tray shows at pointer y &gt;= 5.25 and hides below 4.5. Bottom staff: it shows at
    /// &lt;= -5.1 and hides above -3.6. Between the two thresholds the current state holds, which
    /// keeps the tray from flickering at the edge.
    /// </summary>
    IEnumerator MouseListeningRoutine() {
        while (enableMouseListening) {
            if (flightActive) {
                yield return null;
            } else {
                Vector3 worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                switch (staffPosition) {
                    case Staff.StaffPagePosition.PageTop:
                        if (worldMousePosition.y >= 5.25f && !showingBucket) {
                            showingBucket = true;
                            StopCoroutine("HideBirdBucket");
                            StartCoroutine("ShowBirdBucket");
                        }
                        if (worldMousePosition.y < 4.5f && showingBucket) {
                            showingBucket = false;
                            StopCoroutine("ShowBirdBucket");
                            StartCoroutine("HideBirdBucket");
                        }

                        break;
                    case Staff.StaffPagePosition.PageBottom:
                        if (worldMousePosition.y <= -5.1f && !showingBucket) {
                            showingBucket = true;
                            StopCoroutine("HideBirdBucket");
                            StartCoroutine("ShowBirdBucket");
                        }
                        if (worldMousePosition.y > -3.6f && showingBucket) {
                            showingBucket = false;
                            StopCoroutine("ShowBirdBucket");
                            StartCoroutine("HideBirdBucket");
                        }

                        break;
                    default:
                        break;
                }

                yield return null;
            }
        }
    }

    void ShowBucket() {

    }

    /// <summary>
    /// Only the live list is emptied, and refBirdsList still allows OnFullReset to bring the birds
    /// back.
    /// </summary>
    public void ClearList() {
        birdList.Clear();
    }
}
