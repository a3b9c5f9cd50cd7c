/*
 * Forwards each OnGUI pass to the Reporter component fetched in Awake.
 */
using UnityEngine;

public class ReporterGUI:MonoBehaviour
{
	Reporter reporter;

	public ReporterGUI()
	{
	}

	void Awake()
	{
		reporter = gameObject.GetComponent<Reporter>();
	}

	void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
