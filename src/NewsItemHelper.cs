/*
 * Copies a news entry's header, timestamp and message into a list item's three text fields.
 */
using UnityEngine;
using TMPro;

public class NewsItemHelper : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI timestamp;
    public TextMeshProUGUI message;


    public void SetData(NewsData data)
    {
        header.text = data.Header;
        timestamp.text = data.TimeStamp;
        message.text = data.Message;
    }
}
