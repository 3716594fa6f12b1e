/*
 * Static helpers shared across the game: vector clamping, screen-to-world conversion for the
 * camera and render-texture setup, number formatting, UI clamping, prefab and particle handling,
 * curve remapping and a keyed coroutine guard. Most helpers keep no state. The exception is the
 * runningCoroutines table, which StartKeyedCoroutine sets and RunAndClearFlag clears when the
 * wrapped coroutine ends. FormatAbbreviatedNumber reaches FormatDecimal both directly and through
 * FormatWithSuffix, so its output is truncated rather than rounded, and ParseAbbreviatedNumber
 * accepts the same four suffixes in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonUtility : MonoBehaviour
{
    /// <summary>
    /// Moves at most maxDistance from from toward to. For example, from (0,0) toward (10,0) with a
    /// limit of 4 gives (4,0); when to is already within range it is returned unchanged.
    /// </summary>
    public static Vector2 ClampStepToward(Vector2 from, float maxDistance, Vector2 to)
    {
        if (Vector2.Distance(from, to) > maxDistance)
        {
            return from + maxDistance / Vector2.Distance(from, to) * (to - from);
        }
        return to;
    }

    /// <summary>
    /// A static constructor runs once before the first use of any static member, so bootstrapping
    /// and the coroutine table are ready for every helper.
    /// </summary>
    static CommonUtility()
    {
        AppBootstrap.Bootstrapper.Initialize();

        runningCoroutines = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Keyed by owner instance id plus name; true while that coroutine runs. Entries are set false
    /// when it finishes rather than removed.
    /// </summary>
    static Dictionary<string, bool> runningCoroutines;

    public static Vector2 ToVector2XY(Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Divides before formatting, so 250000 with divisor 1000 formats 250 to one decimal and
    /// appends the suffix.
    /// </summary>
    private static string FormatWithSuffix(double value, double divisor, string suffix, int decimalPlaces = 1)
    {
        return FormatDecimal(value / divisor, decimalPlaces, false) + suffix;
    }
    /// <summary> 通过屏幕鼠标点的位置和工作相机 再将 屏幕鼠标点 世界坐标化 返回一个Vector3世界坐标点</summary>
    public static Vector3 ScreenToWorldWithOffset(Vector3 screenMousePos, Camera workingCamera, Transform ObjectsCamera, Transform RenderTexture, float z)
    {

        // Projects the screen point through the working camera, then shifts it from the render
        // texture's frame into the objects camera's frame. Depth comes from z, not from the
        // projection.
        return new Vector3(
            workingCamera.ScreenToWorldPoint(screenMousePos).x - RenderTexture.position.x + ObjectsCamera.position.x,
            workingCamera.ScreenToWorldPoint(screenMousePos).y - RenderTexture.position.y + ObjectsCamera.position.y,
            z);
    }
    #region 数字 → 罗马数字

    /// <summary>
    /// Non-numeric text is returned as-is, so callers can pass labels through without checking.
    /// </summary>
    public static string IntStringToRoman(string numberString)
    {
        if (!int.TryParse(numberString, out int number))
            return numberString;

        return IntToRoman(number);
    }
    public static string IntToRoman(int number)
    {
        // Values outside 1 to 3999 are returned as plain digits.
        if (number < 1 || number > 3999)
            return number.ToString();

        string[] units = new string[] { Strings.StringTable.GetString114(), Strings.StringTable.sqc(), Strings.StringTable.sqd(), Strings.StringTable.sqe(), Strings.StringTable.sqf(), Strings.StringTable.sqg(), Strings.StringTable.sqh(), Strings.StringTable.sqi(), Strings.StringTable.sqj(), Strings.StringTable.sqk() };
        string[] tens = new string[] { Strings.StringTable.GetString114(), Strings.StringTable.sql(), Strings.StringTable.sqm(), Strings.StringTable.sqn(), Strings.StringTable.sqo(), Strings.StringTable.sqp(), Strings.StringTable.sqq(), Strings.StringTable.sqr(), Strings.StringTable.sqs(), Strings.StringTable.sqt() };
        string[] hundreds = new string[] { Strings.StringTable.GetString114(), Strings.StringTable.squ(), Strings.StringTable.sqv(), Strings.StringTable.sqw(), Strings.StringTable.sqx(), Strings.StringTable.sqy(), Strings.StringTable.sqz(), Strings.StringTable.sra(), Strings.StringTable.srb(), Strings.StringTable.src() };
        string[] thousands = new string[] { Strings.StringTable.GetString114(), Strings.StringTable.srd(), Strings.StringTable.sre(), Strings.StringTable.srf() };

        // Each decimal digit indexes its table. For example, 1987 uses thousands[1], hundreds[9],
        // tens[8] and units[7]. Index 0 of every table is the same GetString114 entry.
        return thousands[number / 1000] +
               hundreds[(number % 1000) / 100] +
               tens[(number % 100) / 10] +
               units[number % 10];
    }
    #endregion
    /// <summary>
    /// Two modes, selected by comparing against StringTable entries. Any other mode, or text that
    /// does not parse, comes back unchanged.
    /// </summary>
    public static string FormatAbbreviatedNumber(string value, string mode = "long")
    {
        if (string.IsNullOrEmpty(value))
            return Strings.StringTable.ww();

        // In this mode suffixes start at 100000, so values up to 99999 stay in full and are
        // floored to whole numbers.
        if (mode == Strings.StringTable.srg())
        {
            if (!double.TryParse(value, out double num))
                return value;

            if (num >= 1e12)
                return FormatWithSuffix(num, 1e12, Strings.StringTable.srh());
            else if (num >= 1e+09)
                return FormatWithSuffix(num, 1e09, Strings.StringTable.sri());
            else if (num >= 1e+06)
                return FormatWithSuffix(num, 1e06, Strings.StringTable.srj());
            else if (num >= 100000d)
                return FormatWithSuffix(num, 1000d, Strings.StringTable.srk());
            else if (num < 100d)
            {
                // Below 100, whole numbers print without decimals and others keep two truncated
                // decimals with trailing zeros, for example 12.5 at two places.
                double floor = System.Math.Floor(num);
                if (System.Math.Abs(num - floor) < 1e-9)
                    return FormatDecimal(num, 0);
                else
                    return FormatDecimal(num, 2, true); 
            }
            else
                return FormatDecimal(num, 0);
        }
        else if (mode == Strings.StringTable.srl())
        {
            // In this mode the thousands suffix starts at 1000. For example, 1500 gives 1.5 with
            // the srk suffix, and anything below 1000 is floored.
            if (!double.TryParse(value, out double num))
                return value;

            if (num >= 1e12)
                return FormatWithSuffix(num, 1e12, Strings.StringTable.srh());
            else if (num >= 1e+09)
                return FormatWithSuffix(num, 1e09, Strings.StringTable.sri());
            else if (num >= 1e+06)
                return FormatWithSuffix(num, 1e06, Strings.StringTable.srj());
            else if (num >= 1000d)
                return FormatWithSuffix(num, 1000d, Strings.StringTable.srk());
            else
                return FormatDecimal(num, 0);
        }

        return value;
    }
    /// <summary>
    /// Unclamped inverse interpolation: 15 between 10 and 20 gives 0.5, and 25 gives 1.5. When
    /// start equals end the float division yields infinity or NaN rather than throwing.
    /// </summary>
    public static float GetLerpFactor(float value, float start, float end)
    {
        return (value - start) / (end - start);
    }


    /// <summary>
    /// 保证 RectTransform 不会超出绑定的 Canvas 范围
    /// </summary>
    /// <param name="rect">UI 元素的 RectTransform</param>
    public static void KeepRectInsideCanvas(RectTransform rect)
    {
        // Quietly does nothing when the rect, its parent canvas or the canvas RectTransform is
        // missing.
        if (rect == null) return;

        // 获取父级 Canvas
        Canvas canvas = rect.GetComponentInParent<Canvas>();
        if (canvas == null) return;

        RectTransform canvasT = canvas.GetComponent<RectTransform>();
        if (canvasT == null) return;

        // 获取 RectTransform 的宽高
        Vector2 size = rect.sizeDelta;
        float width = size.x;
        float height = size.y;

        // 获取 RectTransform 的世界位置
        Vector3 position = rect.position;

        // 计算 Canvas 的边界
        Vector3[] corners = new Vector3[4];
        // Unity fills the corners as bottom-left, top-left, top-right, bottom-right, so index 0
        // holds the minimum and index 2 the maximum.
        canvasT.GetWorldCorners(corners);
        float canvasLeft = corners[0].x;
        float canvasRight = corners[2].x;
        float canvasBottom = corners[0].y;
        float canvasTop = corners[2].y;

        // 计算 RectTransform 的新位置，确保不超出 Canvas 范围
        Vector2 anchoredPos = rect.anchoredPosition;

        // The edges treat position as the rect's centre and sizeDelta as its extent.
        float left = position.x - width / 2;
        float right = position.x + width / 2;
        float bottom = position.y - height / 2;
        float top = position.y + height / 2;

        // 纠正超出边界的位置
        if (left < canvasLeft)
            anchoredPos.x += (canvasLeft - left);
        else if (right > canvasRight)
            anchoredPos.x -= (right - canvasRight);

        // Each axis is corrected on one side only; left and bottom take priority, so a rect larger
        // than the canvas is aligned to those edges.
        if (bottom < canvasBottom)
            anchoredPos.y += (canvasBottom - bottom);
        else if (top > canvasTop)
            anchoredPos.y -= (top - canvasTop);

        // 应用修正后的位置
        rect.anchoredPosition = anchoredPos;
    }
    /// <summary>
    /// Keeps the target's own z, so the returned point lies in the target's depth plane.
    /// </summary>
    public static Vector3 GetMouseWorldPos(Transform target)
    {
        return ScreenToWorldWithOffset(Input.mousePosition, MainController.Instance.UICamera.GetComponent<Camera>(), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform, target.position.z);
    }
    /// <summary>
    /// 从K文转换为数字
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string ParseAbbreviatedNumber(string value)
    {
        // Plain numbers are re-emitted through double.ToString, so the output can differ from the
        // input's formatting.
        if (string.IsNullOrEmpty(value))
            return Strings.StringTable.ww();

        if (double.TryParse(value, out double num))
            return num.ToString();

        string numberPart = value;
        double multiplier = 1d;
        // The suffix is matched ignoring case and the last character is dropped; a base of 2.5
        // with the srk suffix becomes 2500.
        if (value.EndsWith(Strings.StringTable.srk(), System.StringComparison.OrdinalIgnoreCase))
        {
            numberPart = value.Substring(0, value.Length - 1);
            multiplier = 1000d;
        }
        else if (value.EndsWith(Strings.StringTable.srj(), System.StringComparison.OrdinalIgnoreCase))
        {
            numberPart = value.Substring(0, value.Length - 1);
            multiplier = 1e06;
        }
        else if (value.EndsWith(Strings.StringTable.sri(), System.StringComparison.OrdinalIgnoreCase))
        {
            numberPart = value.Substring(0, value.Length - 1);
            multiplier = 1e09;
        }
        else if (value.EndsWith(Strings.StringTable.srh(), System.StringComparison.OrdinalIgnoreCase))
        {
            numberPart = value.Substring(0, value.Length - 1);
            multiplier = 1e12;
        }

        // When the part before the suffix does not parse, the original text is returned.
        if (double.TryParse(numberPart, out double baseNum))
            return (baseNum * multiplier).ToString();

        return value;
    }
    /// <summary>
    /// 将屏幕坐标转换为相机近裁剪面上的世界坐标
    /// </summary>
    public static Vector3 ConvertScreenToNearWorld(Vector3 screenPosition, Camera camera)
    {
        // ScreenToWorldPoint reads z as distance from the camera. Setting it to the near plane
        // places the point on that plane, and because the vector is a copy the caller's value is
        // untouched.
        screenPosition.z = camera.nearClipPlane;
        return camera.ScreenToWorldPoint(screenPosition);
    }
    private static IEnumerator RunAndClearFlag(string coroutineName, IEnumerator coroutine)
    {
        // Yielding an IEnumerator makes Unity run it to completion before the flag is cleared.
        yield return coroutine;
        runningCoroutines[coroutineName] = false;
    }
    public static GameObject SpawnResourcePrefab(string path, Transform parent)
    {
        // The loaded asset is instantiated as a child of parent; the as cast returns null if the
        // result is not a GameObject.
        return Instantiate(Resources.Load(path, typeof(GameObject)), parent) as GameObject;
    }
    /// <summary> 相机场景上的坐标 转 UI层上的坐标 </summary> 
    public static Vector2 ToScreenPosition(Vector3 worldPosition)
    {
        // Uses the camera tagged main and drops the depth component.
        return (Vector2)Camera.main.WorldToScreenPoint(worldPosition);
    }
    /// <summary>
    /// 保留指定小数位
    /// </summary>
    /// <param name="value"></param>
    /// <param name="decimalPlaces"></param>
    /// <param name="showTrailingZeros">是否显示尾数0</param>
    /// <returns></returns>
    private static string FormatDecimal(double value, int decimalPlaces, bool showTrailingZeros = false)
    {
        // With zero or fewer places the value is floored, so 2.9 gives 2 and -2.1 gives -3.
        if (decimalPlaces <= 0)
            return System.Math.Floor(value).ToString(Strings.StringTable.ssk(), System.Globalization.CultureInfo.InvariantCulture);

        double num = System.Math.Pow(10d, decimalPlaces);
        // Truncates toward negative infinity instead of rounding: 3.456 at two places becomes
        // 3.45.
        double num1 = System.Math.Floor(value * num) / num;

        // A value that is whole after truncation returns early, so 4.001 at two places gives 4.
        if (!showTrailingZeros && System.Math.Abs(num1 - System.Math.Floor(num1)) < 1e-9)
            return System.Math.Floor(num1).ToString(Strings.StringTable.ssk(), System.Globalization.CultureInfo.InvariantCulture);

        string format = Strings.StringTable.ssl() + decimalPlaces;
        string formatted = num1.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

        // Reached only when the truncated value has a fractional part; trailing zeros and then a
        // bare point are trimmed.
        if (!showTrailingZeros)
            formatted = formatted.TrimEnd('0').TrimEnd('.');

        return formatted;
    }
    /// <summary>
    /// 特效位置同步
    /// </summary>
    /// <param name="posNowParticle">特效当前位置</param>
    /// <param name="posNow">对象当前位置</param>
    /// <param name="posLastTime">修改前检测点位置</param>
    /// <param name="posNowTime">修改后检测点位置</param>
    /// <returns>特效修改后位置</returns>
    public static Vector3 ComputeOffsetPosition(Transform posNowParticle, Transform posNow, Transform posLastTime, Transform posNowTime)
    {
        // Both axes compute posNow + (posNowTime − posLastTime). For example, posNow (5,2), last
        // (1,1) and now (3,4) give (7,5); z keeps the particle's own depth.
        return new Vector3(posNowTime.position.x - posLastTime.position.x + posNow.position.x, posNowTime.position.y + (posNow.position.y - posLastTime.position.y), posNowParticle.position.z);
    }
    /// <summary>
    /// 启动协程，并在启动前检查状态，防止重复启动
    /// </summary>
    /// <param name="coroutineName">协程名称（同一持有者内的唯一标识）</param>
    /// <param name="coroutine">要执行的协程</param>
    public static bool StartKeyedCoroutine(MonoBehaviour owner, string coroutineName, IEnumerator coroutine)
    {
        // 按持有者区分：持有者被销毁（如读档重载场景）时协程中止、标记不再清除，新的持有者不应被它挡住
        coroutineName = owner.GetInstanceID() + ":" + coroutineName;
        // 如果协程已经存在且正在运行，直接返回
        if (runningCoroutines.ContainsKey(coroutineName))
        {
            if (runningCoroutines[coroutineName] == true)
            {
                return false;
            }
        }

        // Marking the key before starting means a second call made in the same frame is already
        // refused.
        runningCoroutines[coroutineName] = true;
        // 开始新的协程
        owner.StartCoroutine(RunAndClearFlag(coroutineName, coroutine));
        return true;
    }
    /// <summary>
    /// The int casts truncate, so 125.7 seconds yields 2 minutes and 5 seconds, both passed to the
    /// ssm format string.
    /// </summary>
    public static string FormatMinutesSeconds(float totalTime)
    {
        // 向下取整作为分钟
        int num = (int)(totalTime / 60f);
        // 取余数作为剩余秒数（取整）
        int num2 = (int)(totalTime % 60f);
        return string.Format(Strings.StringTable.ssm(), num, num2);
    }
    /// <summary>
    /// 删除粒子特效，同时关闭自身及直接子物体的粒子发射
    /// </summary>
    /// <param name="target">要删除的父物体</param>
    /// <param name="delay">删除延迟时间</param>
    public static void HaltParticlesAndDestroy(GameObject target, float delay)
    {
        // 关闭父物体的粒子系统
        if (target.GetComponent<ParticleSystem>() != null)
        {
            // Only the emission rate over time is zeroed, on the target and its direct children;
            // live particles keep playing until the delayed Destroy removes the object.
            ParticleSystem.EmissionModule emission = target.GetComponent<ParticleSystem>().emission;
            emission.rateOverTime = 0f;
        }

        // 关闭子物体的粒子系统
        foreach (Transform child in target.transform)
        {
            if (child.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem.EmissionModule emission = child.GetComponent<ParticleSystem>().emission;
                emission.rateOverTime = 0f;
            }
        }

        // 延迟删除
        Destroy(target, delay);
    }
    /// <summary>
    /// Normalises value into t = (value − start) / (end − start), applies the curve named by
    /// curveType, then scales into outMin to outMax. Unknown types fall back to linear: 5 in 0–10
    /// mapped to 0–100 gives 50.
    /// </summary>
    public static float EaseRemapNormalized(float value, float start, float end, float outMin, float outMax, string curveType)
    {
        // None of the branches clamp t. The Log branch gives outMin at t = 1 and no finite result
        // at t ≤ 0. The Exp branch gives outMax at t = 0 and overshoots it for t > 0. The Sin and
        // Cos branches read t as radians.
        if (curveType == Strings.StringTable.StringAt824())
            return (Mathf.Sqrt((value - start) / (end - start))) * (outMax - outMin) + outMin;
        else if (curveType == Strings.StringTable.ssn())
            return (Mathf.Log((value - start) / (end - start))) * (outMax - outMin) + outMin;
        else if (curveType == Strings.StringTable.sso())
            return (Mathf.Exp((value - start) / (end - start))) * (outMax - outMin) + outMin;
        else if (curveType == Strings.StringTable.ssp())
            return (Mathf.Pow((value - start) / (end - start), 2f)) * (outMax - outMin) + outMin;
        else if (curveType == Strings.StringTable.ssq())
            return (Mathf.Sin((value - start) / (end - start))) * (outMax - outMin) + outMin;
        else if (curveType == Strings.StringTable.ssr())
            return (Mathf.Cos((value - start) / (end - start))) * (outMax - outMin) + outMin;
        else
            return (value - start) / (end - start) * (outMax - outMin) + outMin;
    }
}
