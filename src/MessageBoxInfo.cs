/*
 * Plain holder for a message box's title and message text, with no behaviour.
 */
using UnityEngine;

public class MessageBoxInfo
{
  public string m_szTitle;

  public string m_szMessage;
}
