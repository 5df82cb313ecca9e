/*
 * Reads text commands one per line and plays each one into the running player: simulated mouse,
 * key, touch and pointer input, clicks and typing on UI objects, reflective method calls, and
 * reads and writes of component members. Run strips each line and hands it to Do, which dispatches
 * on the first word; errors are written to the output and never stop the loop. Find resolves the
 * object names that most commands take. Get and Member walk a dotted member path from a component,
 * and Set reuses Get to reach the owner of the last member. Convert turns text into the parameter
 * or member type.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Player's commands, one a line: what the UI, the input devices and the Android side do.
/// </summary>
public class Commands
{
    /// <summary>
    /// Receives the "print" results and one "! " line per failed command.
    /// </summary>
    readonly TextWriter output;

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    public void Run(TextReader input)
    {
        string line;
        // Ends at end of input or as soon as the application is quitting, even if lines remain.
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped.
            if (line == "" || line.StartsWith("#"))
                continue;
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                // A method run through MethodInfo.Invoke throws a TargetInvocationException that
                // wraps the real error, so the inner exception is the one reported.
                Exception inner = e.InnerException ?? e;
                // ArgumentException, which covers the script's own errors and failed Enum.Parse
                // calls, is shown by message alone; any other exception is shown with its full
                // ToString.
                output.WriteLine("! " + line + ": " + (inner is ArgumentException ? inner.Message : inner.ToString()));
            }
        }
    }

    /// <summary>
    /// With a count, the last element keeps the rest of the line, spaces included: Split("a b c d",
    /// 2) gives "a" and "b c d".
    /// </summary>
    static string[] Split(string line, int parts)
    {
        return line.Split(new[] { ' ' }, parts, StringSplitOptions.RemoveEmptyEntries);
    }

    public void Do(string line)
    {
        // The first word picks the command and rest holds everything after it, or "" when there is
        // nothing.
        string[] w = Split(line, 2);
        string rest = w.Length > 1 ? w[1] : "";
        switch (w[0])
        {
            case "frames": Host.Frames(int.Parse(rest)); break;
            case "call": Call(rest); break;
            case "send":
                {
                    // send NAME METHOD [ARG]: the argument may contain spaces because it is the
                    // third and last part.
                    string[] a = Split(rest, 3);
                    Find(a[0]).SendMessage(a[1], a.Length > 2 ? a[2] : null);
                    Host.Frames(1);
                    break;
                }
            case "click":
                Find(rest).GetComponent<Button>().Press();
                Host.Frames(1);
                break;
            case "type":
                {
                    string[] a = Split(rest, 2);
                    InputField field = Find(a[0]).GetComponent<InputField>();
                    // With no text given, the field is cleared before EndEdit.
                    field.text = a.Length > 1 ? a[1] : "";
                    field.EndEdit();
                    Host.Frames(1);
                    break;
                }
            case "mouse":
                {
                    string[] a = Split(rest, 2);
                    // Coordinates are parsed with the invariant culture, so "12.5" works under any
                    // locale.
                    Input.mousePosition = new Vector3(F(a[0]), F(a[1]), 0);
                    Host.Frames(1);
                    break;
                }
            // With no argument, "down" and "up" use button 0.
            case "down": Input.SetMouseButton(rest == "" ? 0 : int.Parse(rest), true); Host.Frames(1); break;
            case "up": Input.SetMouseButton(rest == "" ? 0 : int.Parse(rest), false); Host.Frames(1); break;
            case "wheel": Input.mouseScrollDelta = new Vector2(0, F(rest)); Host.Frames(1); break;
            // Only the exact word "on" turns it on; anything else, including "", turns it off.
            case "overui": EventSystem.pointerOverUI = rest == "on"; break;
            // drag X0 Y0 X1 Y1 [STEPS]; see Drag.
            case "drag": Drag(rest.Split(' ').Select(F).ToArray()); break;
            case "key":
                {
                    // Parsed case-insensitively, so "space" and "Space" name the same KeyCode.
                    KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                    // The key is held for one frame and released on the next, so the press and the
                    // release fall in separate frames.
                    Input.SetKey(k, true);
                    Host.Frames(1);
                    Input.SetKey(k, false);
                    Host.Frames(1);
                    break;
                }
            // "hold" and "release" leave the key in that state and run no frame, for combinations
            // spanning several commands.
            case "hold": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true), true); break;
            case "release": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true), false); break;
            case "touch": Touch(rest.Split(' ')); break;
            case "pointer": Pointer(Split(rest, 4)); break;
            case "keyboard": TouchScreenKeyboard.Answer(rest); Host.Frames(1); break;
            case "set": Set(rest); break;
            // For "print Obj Comp.a.b", the output line is "Obj Comp.a.b = " followed by the shown
            // value.
            case "print": output.WriteLine(rest + " = " + Show(Get(Split(rest, 2)))); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    static float F(string s)
    {
        // Invariant culture, so only '.' is accepted as the decimal separator.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// An object by name or by the end of its path, active ones first (NAME#i is the i-th of
    /// several), else an active button by its label.
    /// </summary>
    public static GameObject Find(string name)
    {
        int nth = 0;
        string rest = null;
        if (name.Contains("#"))
        {
            // For "Item#2/Child", after is "2/Child", which gives nth 2, rest "Child" and name
            // "Item".
            string after = name.Substring(name.IndexOf('#') + 1);
            nth = int.Parse(after.Split('/')[0]);
            rest = after.Contains("/") ? after.Substring(after.IndexOf('/') + 1) : null;
            name = name.Substring(0, name.IndexOf('#'));
        }
        // Every object under every root, inactive ones included, since GetComponentsInChildren is
        // given true.
        GameObject[] all = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToArray();
        // A name matches the whole object name or the tail of its full path, so "Panel/Ok" matches
        // "/Canvas/Panel/Ok".
        Func<GameObject, bool> match = g => g.name == name || Path(g.transform).EndsWith("/" + name);
        // OrderBy is stable, so active matches come first in hierarchy order, then inactive ones;
        // Skip(nth) then picks the nth of these, counting from 0.
        GameObject found = all.Where(match).OrderBy(g => g.activeInHierarchy ? 0 : 1).Skip(nth).FirstOrDefault();
        // rest is looked up below the chosen object only, and a missing child makes found null,
        // which falls through to the label search.
        if (found != null && rest != null)
            found = found.transform.Find(rest)?.gameObject;
        // Else a button by the label it shows, as a person picks a file from a list.
        if (found == null)
            found = all.Where(g => g.activeInHierarchy && g.GetComponent<Button>() != null && g.GetComponentInChildren<Text>()?.text == name).Skip(nth).FirstOrDefault();
        if (found == null)
            throw new ArgumentException("no object " + name);
        return found;
    }

    static string Path(Transform t)
    {
        // Builds "/Root/Child/Leaf" recursively, with a leading slash, which is what the EndsWith
        // match above relies on.
        return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;
    }

    void Drag(float[] a)
    {
        // With no fifth value the drag takes 10 steps.
        int steps = a.Length > 4 ? (int)a[4] : 10;
        Input.mousePosition = new Vector3(a[0], a[1], 0);
        Input.SetMouseButton(0, true);
        Host.Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            // Linear interpolation that reaches the end point exactly at i == steps: from (0,0) to
            // (100,50) in 10 steps, step 3 is at (30,15).
            Input.mousePosition = new Vector3(a[0] + (a[2] - a[0]) * i / steps, a[1] + (a[3] - a[1]) * i / steps, 0);
            Host.Frames(1);
        }
        // Press, moves and release each take their own frame, so a drag lasts steps + 2 frames.
        Input.SetMouseButton(0, false);
        Host.Frames(1);
    }

    /// <summary>touch ID begin|move|end|stay X Y [PRESSURE] [stylus]: sets that finger and runs a frame.</summary>
    void Touch(string[] a)
    {
        int id = int.Parse(a[0]);
        // An existing finger is updated in place; a new id gets a new touch with pressure 1.
        int index = Input.touches.FindIndex(t => t.fingerId == id);
        UnityEngine.Touch touch = index >= 0 ? Input.touches[index] : new UnityEngine.Touch { fingerId = id, pressure = 1 };
        Vector2 position = new Vector2(F(a[2]), F(a[3]));
        // A new finger starts with a zero delta; a known one gets the distance from its last
        // position.
        touch.deltaPosition = index >= 0 ? position - touch.position : Vector2.zero;
        touch.position = position;
        // Any phase word other than begin, end or move, such as "stay", gives Stationary.
        touch.phase = a[1] == "begin" ? TouchPhase.Began : a[1] == "end" ? TouchPhase.Ended : a[1] == "move" ? TouchPhase.Moved : TouchPhase.Stationary;
        if (a.Length > 4) touch.pressure = F(a[4]);
        if (a.Length > 5) touch.type = a[5] == "stylus" ? TouchType.Stylus : TouchType.Direct;
        // Touch is a struct, so the changed copy has to be written back into the list.
        if (index >= 0) Input.touches[index] = touch; else Input.touches.Add(touch);
        // The touch's list index is also its slot in the arrays under "touch_pressure" and
        // "touch_type", which get the same pressure and a 1 for stylus, else 0.
        int slot = Input.touches.IndexOf(touch);
        ((float[])AndroidJavaObject.values["touch_pressure"])[slot] = touch.pressure;
        ((int[])AndroidJavaObject.values["touch_type"])[slot] = touch.type == TouchType.Stylus ? 1 : 0;
        // The mouse position follows the touch, so code that reads only the mouse sees the finger
        // as well.
        Input.mousePosition = position;
        Host.Frames(1);
    }

    /// <summary>
    /// pointer down|up|click|drag|enter|exit PATH [X Y]: what the event system sends the UI object
    /// under the pointer (its pointer handlers and EventTrigger entries); X Y move the pointer first.
    /// </summary>
    void Pointer(string[] a)
    {
        GameObject g = Find(a[1]);
        // With only KIND and PATH the pointer stays where it is.
        if (a.Length > 3)
            Input.mousePosition = new Vector3(F(a[2]), F(a[3]), 0);
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = g };
        // "drag" maps to Drag and every other kind to "Pointer" plus the word, parsed
        // case-insensitively, so "down" gives PointerDown.
        EventTriggerType type = (EventTriggerType)Enum.Parse(typeof(EventTriggerType), a[0] == "drag" ? "Drag" : "Pointer" + a[0], true);
        // Each component receives only the handler call that matches the kind, and any
        // EventTrigger on the object raises its entries for that type as well.
        foreach (Component c in g.GetComponents<Component>())
        {
            if (a[0] == "down" && c is IPointerDownHandler d) d.OnPointerDown(data);
            if (a[0] == "up" && c is IPointerUpHandler u) u.OnPointerUp(data);
            if (a[0] == "click" && c is IPointerClickHandler k) k.OnPointerClick(data);
            if (a[0] == "drag" && c is IDragHandler r) r.OnDrag(data);
            if (a[0] == "enter" && c is IPointerEnterHandler e) e.OnPointerEnter(data);
            if (a[0] == "exit" && c is IPointerExitHandler x) x.OnPointerExit(data);
            if (c is EventTrigger t) t.Raise(type, data);
        }
        Host.Frames(1);
    }

    /// <summary>
    /// Resolves OBJECT and TYPE into the target object plus the type used for member lookup;
    /// "GameObject" gives the object itself.
    /// </summary>
    static object Target(string objectName, string typeName, out Type type)
    {
        if (typeName == "GameObject")
        {
            type = typeof(GameObject);
            return Find(objectName);
        }
        type = UI.TypeNamed(typeName);
        try
        {
            return Find(objectName).GetComponent(type);
        }
        catch (ArgumentException)
        {
            // When no object matches, null is returned with the type still set, so static members
            // of that type stay reachable.
            return null;
        }
    }

    void Call(string rest)
    {
        // call OBJECT Type.method [ARGS]: the arguments are split on single spaces, so an argument
        // cannot contain a space.
        string[] a = Split(rest, 3);
        string[] cm = a[1].Split('.');
        Type type;
        object target = Target(a[0], cm[0], out type);
        string[] args = a.Length > 2 ? a[2].Split(' ') : new string[0];
        // Takes the first public method with that name whose parameters beyond the given arguments
        // are all optional; with two arguments, f(int, int, bool b = false) matches.
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(x => x.Name == cm[1] && x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        if (m == null)
            throw new ArgumentException("no method " + a[1]);
        // A missing object is an error only when the chosen method is an instance method.
        if (target == null && !m.IsStatic)
            throw new ArgumentException("no " + cm[0] + " on an object named " + a[0]);
        ParameterInfo[] ps = m.GetParameters();
        // Given arguments are converted to each parameter's type; the missing trailing ones take
        // their declared defaults.
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = m.Invoke(m.IsStatic ? null : target, values);
        // A returned IEnumerator is started as a coroutine on the target, which only works when
        // the target is a MonoBehaviour.
        if (result is IEnumerator e && target is MonoBehaviour mb)
            mb.StartCoroutine(e);
        Host.Frames(1);
    }

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        // Only "1" or "true" in any case gives true; "yes" gives false.
        if (t == typeof(bool)) return s == "1" || s.ToLower() == "true";
        if (t.IsEnum) return Enum.Parse(t, s, true);
        // Other types, numbers among them, go through ChangeType with the invariant culture.
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>Follows Component.member.member, with [i] for an element.</summary>
    static object Get(string[] a, int drop = 0)
    {
        // The first segment names the component type; each later one is a member name.
        string[] path = a[1].Split('.');
        Type type;
        object value = Target(a[0], path[0], out type);
        // drop leaves off that many trailing segments: Set passes 1 so it gets the owner of the
        // member it writes.
        for (int i = 1; i < path.Length - drop; i++)
        {
            value = Member(value, ref type, path[i]);
            // The next step looks members up on the runtime type of the value; when the value is
            // null, the declared type is kept so static members can still be found.
            type = value?.GetType() ?? type;
        }
        return value;
    }

    static object Member(object target, ref Type type, string name)
    {
        int index = -1;
        // "refs[2]" gives index 2 and name "refs"; the element is read after the member itself.
        if (name.EndsWith("]"))
        {
            index = int.Parse(name.Substring(name.IndexOf('[') + 1).TrimEnd(']'));
            name = name.Substring(0, name.IndexOf('['));
        }
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        object v;
        FieldInfo f = type.GetField(name, all);
        // With no target, the member must be static; if it is neither a field nor a property, this
        // check passes and the lookup below throws "no member" instead.
        if (target == null && !(f?.IsStatic ?? type.GetProperty(name, all)?.GetMethod.IsStatic ?? true))
            throw new ArgumentException("no " + type.Name + " object for " + name);
        if (f != null)
            v = f.GetValue(f.IsStatic ? null : target);
        else
        {
            PropertyInfo p = type.GetProperty(name, all);
            if (p == null)
                throw new ArgumentException("no member " + name + " in " + type.Name);
            v = p.GetValue(p.GetMethod.IsStatic ? null : target);
        }
        // The value must implement IList to be indexed.
        if (index >= 0)
            v = ((IList)v)[index];
        return v;
    }

    void Set(string rest)
    {
        string[] a = Split(rest, 3);
        string[] path = a[1].Split('.');
        // For "set Obj Comp.a.b 5", Get returns the value of Comp.a, and b is then written on it.
        object target = Get(a, 1);
        // When the owner is null, the type comes from the first path segment, so only a static
        // member can be set.
        Type type = target?.GetType() ?? UI.TypeNamed(path[0]);
        string name = path[path.Length - 1];
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        FieldInfo f = type.GetField(name, all);
        // The value text is converted to the field or property type, with the same rules as call
        // arguments.
        if (f != null)
            f.SetValue(f.IsStatic ? null : target, Convert(a[2], f.FieldType));
        else
        {
            PropertyInfo p = type.GetProperty(name, all);
            p.SetValue(p.SetMethod.IsStatic ? null : target, Convert(a[2], p.PropertyType));
        }
    }

    static string Show(object v)
    {
        if (v == null) return "null";
        if (v is string s) return s;
        // Floats and vectors show at most four decimals, and trailing zeros are dropped: 1.23456
        // shows as 1.2346.
        if (v is float x) return x.ToString("0.####", CultureInfo.InvariantCulture);
        if (v is Vector3 p) return p.ToString("0.####");
        // Strings are handled above, so they never reach this. Up to 32 items are shown, then ",
        // ..." and the count: 40 numbers give "[0, 1, …, 31, ...] (40)".
        if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(32).Select(Show)) + (e.Cast<object>().Count() > 32 ? ", ..." : "") + "] (" + e.Cast<object>().Count() + ")";
        return v.ToString();
    }
}
