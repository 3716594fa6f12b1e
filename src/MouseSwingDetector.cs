/*
 * Detects a horizontal mouse "swing", meaning fast back-and-forth movement, and reports it through
 * the public isSwing flag. Each Update measures horizontal mouse speed since the previous frame
 * and records each new direction of fast movement. When enough alternating fast strokes
 * accumulate, it sets isSwing. Slow movement or a long frame gap clears the history and the flag.
 * Sampling only runs while isStartSwing is true.
 */
using UnityEngine;
using System.Collections.Generic;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class MouseSwingDetector : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float speedThreshold = 400f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public int directionChangeThreshold = 2;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float directionResetTime = 0.3f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float continuousSpeedThreshold = 100f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isSwing = false;
    private Vector3 lastMousePosition;
    private float lastTime;
    /// <summary>
    /// Holds +1/-1 entries, and no two adjacent entries are equal.
    /// </summary>
    private List<int> directionHistory = new List<int>();
    private bool isInContinuousMode = false;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isStartSwing = false;

    public void TriggerSwing()
    {
        isSwing = true;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        lastMousePosition = Input.mousePosition;
        lastTime = Time.time;
    }

    public void ForceSwing()
    {
        isSwing = true;
    }

    public void ArmSwing()
    {
        isSwing = true;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Update()
    {
        Vector3 current = Input.mousePosition;
        float dt = Time.time - lastTime;
        // This return comes before lastMousePosition and lastTime are updated, so the first frame
        // after enabling compares against a stale sample and is usually caught by the gap reset
        // below.
        if (!isStartSwing) return;

        if (dt > 0)
        {
            // For example, an 8 px move over a 0.016 s frame gives 500 px/s, which passes the
            // default 400 threshold.
            float speed = Mathf.Abs(current.x - lastMousePosition.x) / dt;
            int direction = (int)Mathf.Sign(current.x - lastMousePosition.x);

            // Speeds between 100 and 400 px/s fall through to the else branch, which leaves
            // isSwing and the history untouched.
            if (speed < continuousSpeedThreshold)
            {
                ResetHistory();
                isInContinuousMode = false;
                isSwing = false;
            }
            else
            {
                isInContinuousMode = true;

                if (speed > speedThreshold && direction != 0)
                {
                    // A repeated direction is not appended, so only reversals increase the count.
                    if (directionHistory.Count == 0 || directionHistory[directionHistory.Count - 1] != direction)
                    {
                        directionHistory.Add(direction);
                    }

                    // Clearing the history after firing means a new set of alternations is needed
                    // before the next trigger.
                    if (directionHistory.Count >= directionChangeThreshold)
                    {
                        Debug.Log(Strings.StringTable.sls());
                        TriggerSwing();
                        ResetHistory();
                    }
                }
            }

            // Within a single frame this measures the same gap as dt.
            if (Time.time - lastTime > directionResetTime)
            {
                ResetHistory();
                isSwing = false;
            }
        }

        lastMousePosition = current;
        lastTime = Time.time;
    }

    void ResetHistory()
    {
        directionHistory.Clear();
        isInContinuousMode = false;
    }
}
