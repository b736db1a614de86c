/*
 * Holds a single receipt payload string as one public field.
 */
using UnityEngine;

public class ReceiptDef
{
    public string Payload;
}
