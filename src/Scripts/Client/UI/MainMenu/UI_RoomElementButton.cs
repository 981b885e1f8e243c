using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds the UI information of a slot in a room (the icon for player x, the id of the player, etc.)
/// </summary>
public class UI_RoomElementButton : MonoBehaviour
{
    long roomId;
    [SerializeField]
    Image image;
    [SerializeField]
    Button button;
    [SerializeField]
    Text text;


    public void Init(long roomID, int id)
    {
        this.roomId = roomID;

        if (id != int.MinValue)
        {
            text.text = id.ToString();

            if (ClientMM.Instance.NetPeerId == id)
            {
                button.interactable = true;
                image.color = Color.blue;
                button.onClick.AddListener(()=> {
                    ClientMM.Instance.QuitRoom();
                });
            }
            else
            {
                button.interactable = false;
                image.color = Color.yellow;

            }
        }
        else
        {
            text.text = "+";
            button.interactable = !ClientMM.Instance.PlayerInRoom.Value;
            image.color = Color.green;
            button.onClick.AddListener(() => {

                ClientMM.Instance.JoinRoom(roomId);
            });

        }

    }
}
