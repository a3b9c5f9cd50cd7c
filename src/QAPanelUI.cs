/*
 * Shows the QA panel on message 15069 and hides it on 15071; its two buttons copy the configured
 * QQ number or call the configured phone number through AndroidHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdaZa;
public class QAPanelUI : PanelUIBehaviour
{
    /// <summary>
    /// Both values are read from ExtConfig when the component is created, so later changes to
    /// ExtConfig do not reach this panel.
    /// </summary>
    string QAQQNumber = ObdaZa.ExtConfig.QA_QQ;

    string QAPhoneNumber = ObdaZa.ExtConfig.QA_TEL;
    // Use this for initialization
    void Awake()
    {
        msgids = new ushort[2]{ 15069 ,15071};
        RegisterSelf(this, msgids);
    }

    void Start ()
	{
	    transform.Find("CopyButton").GetComponent<Button>().onClick.AddListener(CopyQQNumber);
	    transform.Find("CallButton").GetComponent<Button>().onClick.AddListener(CallPhone);
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            
            case 15069:
                open();
                break;
            case 15071:
                close();
                break;
            default: break;
        }
        return true;
    }
    
    void CopyQQNumber()
    {
        AndroidHelper.CopyText(QAQQNumber);
    }
    void CallPhone()
    {
        AndroidHelper.CallPhone(QAPhoneNumber);
    }

}
