/*
 * Moves and draws a map marker for a player or friend. MoveAvatar sets a target that Update eases
 * toward while spinning the wheel, and SetIsFriend switches between the wheel look and a name
 * label. SetName sizes the label backing, and EnableChallenge pulses a button.
 */
using UnityEngine;
using System.Collections;

public class MapAvatar : MonoBehaviour
{
    public int Level;

    public SpriteRenderer PictureRenderer;

    public GameObject Wheel;

    public TextMesh TxtName;
    public TextMesh TxtShadow;

    public GameObject NameShadow;

    public string UserId = string.Empty;
    public string FriendName = string.Empty;

    public bool IsMoving;

    Vector3 destination;

    public GameObject ChallengeButton;

    // Update is called once per frame
    void Update()
    {
        if (IsMoving)
        {
            // The lerp factor is deltaTime plus 0.01. At 60 fps that is about 0.027, so each frame
            // closes about 2.7% of the remaining gap, and the marker slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, destination, Mathf.Clamp(Time.deltaTime + 0.01f, 0f, 1f));
            var distance = Vector3.Distance(transform.position, destination);
            if (distance < 0.1f)
            {
                IsMoving = false;
            }
            else
            {
                if (transform.position.x < destination.x)
                {
                    // The spin is four times the remaining distance, so 2 units away turns the
                    // wheel 8 degrees per frame. The sign of the rotation follows the direction of
                    // travel.
                    Wheel.transform.Rotate(new Vector3(0, 0, -1 * distance * 4));
                }
                else
                {
                    Wheel.transform.Rotate(new Vector3(0, 0, 1 * distance * 4));
                }
            }
        }

        // Any non-empty name also turns the wheel 1 degree every frame, whether or not the marker
        // is moving.
        if (TxtName.text != string.Empty)
        {
            Wheel.transform.Rotate(new Vector3(0, 0, -1));
        }

    }

    public void MoveAvatar(Vector3 _destination)
    {
        IsMoving = true;
        destination = _destination;
    }

    public void SetIsFriend(bool isFriend)
    {
        if (isFriend)
        {
            Wheel.SetActive(false);
            NameShadow.SetActive(true);
            TxtName.gameObject.SetActive(true);
            TxtShadow.gameObject.SetActive(true);
            transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);

        }
        else
        {
            NameShadow.SetActive(false);
            Wheel.SetActive(true);
            TxtName.gameObject.SetActive(false);
            TxtShadow.gameObject.SetActive(false);
        }
    }

    public void EnableChallenge()
    {
        ChallengeButton.SetActive(true);
        StartCoroutine(PulseChallenge());
    }

    IEnumerator PulseChallenge()
    {
        while (true)
        {
            // Grows the button by 0.2 over 20 frames, shrinks it back over 20, and repeats until
            // the object is disabled or destroyed.
            for (var i = 0; i < 20; i++)
            {
                ChallengeButton.transform.localScale += new Vector3(0.01f, 0.01f, 0.0f);
                yield return null;
            }
            for (var i = 0; i < 20; i++)
            {
                ChallengeButton.transform.localScale -= new Vector3(0.01f, 0.01f, 0.0f);
                yield return null;
            }
        }
    }

    public void SetName(string name)
    {
        FriendName = name;
        TxtName.text = name;
        TxtShadow.text = name;

        var textWidth = TxtName.GetComponent<Renderer>().bounds.size.x;
        // The backing is sized from the rendered text width: width 1.5 gives 1.5×20+4 = 34 wide
        // and a fixed height of 7.
        NameShadow.transform.localScale = new Vector3(textWidth * 20f + 4f, 7f, 1f);

    }

    public void SetLayerOrder(int order)
    {
        Wheel.GetComponent<Renderer>().sortingOrder = order;
        // The picture is one step above the wheel so it always draws in front of it.
        PictureRenderer.sortingOrder = order+1;
    }
}
