/*
 * Serializable holder for a single send_status string value.
 */
using System;

[Serializable]
internal class StatusData
{
    public string send_status;
}
