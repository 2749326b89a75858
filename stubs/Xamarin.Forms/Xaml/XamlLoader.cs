// Stand-in for Xamarin.Forms.Xaml: the runtime XAML loader (Extensions.LoadFromXaml). Reads the embedded .xaml whose
// x:Class names the calling type and fills the root object: elements, type-converted attributes, property elements,
// attached properties, x:Name/x:Key/x:TypeArguments/x:Arguments, markup extensions, events, templates and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var (file, text) = XamlLoader.FindXaml(callingType);
            XamlLoader.Load(view, text, file);
            return view;
        }
    }

    static class XamlLoader
    {
        const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml", X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly Dictionary<Assembly, Dictionary<string, (string, string)>> Sources = new Dictionary<Assembly, Dictionary<string, (string, string)>>();
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["Object"] = typeof(object), ["String"] = typeof(string), ["Double"] = typeof(double), ["Single"] = typeof(float), ["Int32"] = typeof(int),
            ["Int64"] = typeof(long), ["Boolean"] = typeof(bool), ["Byte"] = typeof(byte), ["Char"] = typeof(char), ["Decimal"] = typeof(decimal),
            ["TimeSpan"] = typeof(TimeSpan), ["Uri"] = typeof(Uri), ["DateTime"] = typeof(DateTime),
        };

        sealed class Ctx
        {
            public object Root; public string File; public List<object> Stack; public INameScope Scope; public Ctx Outer;
            // x:Reference inside a template also finds the names of the scopes around it.
            public object FindByName(string name) => Scope.FindByName(name) ?? Outer?.FindByName(name);
        }

        static bool IsX(XNamespace ns) => ns == X2009 || ns == X2006;
        static string XAttr(XElement el, string name) => (string)el.Attributes().FirstOrDefault(a => IsX(a.Name.Namespace) && a.Name.LocalName == name);
        static List<XAttribute> Attrs(XElement el) => el.Attributes().Where(a => !a.IsNamespaceDeclaration && !IsX(a.Name.Namespace)).ToList();

        // Finds the embedded .xaml of the calling type's assembly whose x:Class is the calling type.
        internal static (string, string) FindXaml(Type type)
        {
            var asm = type.GetTypeInfo().Assembly;
            lock (Sources)
            {
                if (!Sources.TryGetValue(asm, out var map))
                {
                    Sources[asm] = map = new Dictionary<string, (string, string)>();
                    foreach (var res in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        string text;
                        using (var s = asm.GetManifestResourceStream(res)) using (var r = new StreamReader(s)) text = r.ReadToEnd();
                        var m = Regex.Match(text, @"\bx:Class\s*=\s*""([^""]+)""");
                        if (m.Success) map[m.Groups[1].Value] = (res, text);
                    }
                }
                if (map.TryGetValue(type.FullName, out var found)) return found;
            }
            throw new XamlParseException($"No embedded XAML resource with x:Class=\"{type.FullName}\" in {asm.GetName().Name}", null);
        }

        internal static void Load(object root, string xaml, string file)
        {
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            INameScope scope = new NameScope();
            if (root is BindableObject bo) { NameScope.SetNameScope(bo, scope); scope = NameScope.GetNameScope(bo); }
            Apply(doc.Root, root, new Ctx { Root = root, File = file, Stack = new List<object> { root }, Scope = scope }, null);
        }

        static Exception Error(Ctx ctx, IXmlLineInfo li, string msg, Exception inner = null)
        {
            while (inner is TargetInvocationException && inner.InnerException != null) inner = inner.InnerException;
            return inner is XamlParseException x && x.XmlInfo != null ? inner
                : new XamlParseException($"{ctx.File}: {msg}{(inner == null ? "" : ": " + inner.Message)}", li, inner);
        }

        static PropertyInfo Prop(Type t, string name)
        {
            for (; t != null; t = t.GetTypeInfo().BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        // ---- types ----
        static Type ResolveType(XNamespace xmlns, string name, Type[] args, Ctx ctx, IXmlLineInfo li)
        {
            // Only the x: type names listed in XTypes resolve here. Any other x: element, such as
            // x:Array, falls through to the Xamarin.Forms namespaces and fails with a
            // type-not-found error, whereas Xamarin.Forms supports x:Array.
            if (IsX(xmlns) && XTypes.TryGetValue(name, out var xt)) return xt;
            var uri = xmlns.NamespaceName;
            // The assembly= part of a clr-namespace is dropped, and the type is searched in every
            // loaded and referenced assembly. Any other xmlns maps only to Xamarin.Forms and
            // Xamarin.Forms.Shapes. Xamarin.Forms loads the named assembly and maps other xmlns
            // through XmlnsDefinitionAttribute.
            var nss = uri.StartsWith("clr-namespace:") ? new[] { uri.Substring(14).Split(';')[0].Trim() } : new[] { "Xamarin.Forms", "Xamarin.Forms.Shapes" };
            var arity = args != null && args.Length > 0 ? "`" + args.Length : "";
            Type t = null;
            lock (Types)
                foreach (var ns in nss)
                {
                    var full = ns + "." + name + arity;
                    if (Types.TryGetValue(full, out t)) break;
                    t = AllAssemblies().Select(a => a.GetType(full)).FirstOrDefault(x => x != null);
                    if (t != null) { Types[full] = t; break; }
                }
            if (t == null) throw Error(ctx, li, $"Type {name} not found in xmlns {uri}");
            return arity.Length > 0 ? t.MakeGenericType(args) : t;
        }

        static IEnumerable<Assembly> AllAssemblies()
        {
            var seen = new HashSet<string>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) { seen.Add(a.FullName); yield return a; }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToList())
                foreach (var r in a.GetReferencedAssemblies())
                {
                    if (!seen.Add(r.FullName)) continue;
                    Assembly l = null;
                    try { l = Assembly.Load(r); } catch { }
                    if (l != null) yield return l;
                }
        }

        // "prefix:Name" or "Name" resolved against the element's xmlns declarations.
        static Type ResolveTypeName(string s, XElement el, Ctx ctx)
        {
            s = s.Trim();
            int c = s.IndexOf(':');
            var ns = c < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(s.Substring(0, c));
            if (ns == null) throw Error(ctx, el, $"Undeclared xmlns prefix in '{s}'");
            return ResolveType(ns, s.Substring(c + 1), null, ctx, el);
        }

        static Type ElementType(XElement el, Ctx ctx)
        {
            var ta = XAttr(el, "TypeArguments");
            var args = ta?.Split(',').Select(s => ResolveTypeName(s, el, ctx)).ToArray();
            return ResolveType(el.Name.Namespace, el.Name.LocalName, args, ctx, el);
        }

        // ---- objects ----
        static object Build(XElement el, Ctx ctx)
        {
            var name = el.Name.LocalName;
            if (name == "DataTemplate" || name == "ControlTemplate")
            {
                var content = el.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
                var saved = ctx.Stack.ToList();
                var tpl = Activator.CreateInstance(ElementType(el, ctx), new Func<object>(() =>
                {
                    if (content == null) return null;
                    var inner = new Ctx { Root = ctx.Root, File = ctx.File, Stack = saved.ToList(), Scope = new NameScope(), Outer = ctx };
                    var o = Build(content, inner);
                    if (o is BindableObject b) NameScope.SetNameScope(b, inner.Scope);
                    return o;
                }));
                return tpl;
            }
            var type = ElementType(el, ctx);
            if (name == "OnPlatform" && type.IsConstructedGenericType) return BuildOnPlatform(el, type, ctx);
            var text = el.HasElements ? null : el.Value.Trim();
            object obj;
            HashSet<string> used = null;
            // Only x:Arguments chooses a constructor here. x:FactoryMethod, which Xamarin.Forms
            // honors, is filtered out with the other x: attributes and has no effect.
            var argsEl = el.Elements().FirstOrDefault(e => IsX(e.Name.Namespace) && e.Name.LocalName == "Arguments");
            if (argsEl != null)
            {
                var args = argsEl.Elements().Select(e => Build(e, ctx)).ToArray();
                var ctor = type.GetConstructors().FirstOrDefault(k => k.GetParameters().Length == args.Length
                    && k.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                    ?? throw Error(ctx, el, $"No constructor of {type.Name} takes the x:Arguments given");
                obj = ctor.Invoke(args);
            }
            else if (!string.IsNullOrEmpty(text) && (IsX(el.Name.Namespace) || ContentPropertyName(type) == null))
                obj = Coerce(text, type, el, ctx, type);
            else if (!type.GetTypeInfo().IsValueType && type.GetConstructor(Type.EmptyTypes) == null)
            {
                // e.g. Style(Type targetType): constructor parameters taken from the attributes of the same name
                var attrs = Attrs(el);
                XAttribute Arg(ParameterInfo p) => attrs.FirstOrDefault(a => string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase));
                var ctor = type.GetConstructors().FirstOrDefault(k => k.GetParameters().All(p => Arg(p) != null)) ?? throw Error(ctx, el, $"{type.FullName} has no default constructor");
                used = new HashSet<string>(ctor.GetParameters().Select(p => Arg(p).Name.LocalName));
                try { obj = ctor.Invoke(ctor.GetParameters().Select(p => Coerce(Evaluate(Arg(p).Value, el, ctx, Arg(p)), p.ParameterType, el, ctx, type)).ToArray()); }
                catch (Exception e) { throw Error(ctx, el, $"Cannot create {type.FullName}", e); }
            }
            else
            {
                try { obj = Activator.CreateInstance(type); }
                catch (Exception e) { throw Error(ctx, el, $"Cannot create {type.FullName}", e); }
            }
            ctx.Stack.Add(obj);
            try { Apply(el, obj, ctx, used); } finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
            return obj;
        }

        // OnPlatform<T> as an element: attributes (Android="..", Default="..") and <On Platform=".." Value=".."/> children.
        static object BuildOnPlatform(XElement el, Type type, Ctx ctx)
        {
            var t = type.GetGenericArguments()[0];
            var op = Activator.CreateInstance(type);
            var platforms = (IList<On>)type.GetProperty("Platforms").GetValue(op);
            foreach (var a in Attrs(el))
            {
                var v = Coerce(Evaluate(a.Value, el, ctx, a), t, el, ctx, null);
                if (a.Name.LocalName == "Default") type.GetProperty("Default").SetValue(op, v);
                else platforms.Add(new On { Platform = new List<string> { a.Name.LocalName }, Value = v });
            }
            foreach (var on in el.Elements())
            {
                var p = (string)on.Attribute("Platform") ?? "";
                object v = null;
                var va = on.Attribute("Value");
                var ve = on.Elements().FirstOrDefault(e => e.Name.LocalName == "On.Value")?.Elements().FirstOrDefault()
                    ?? on.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
                if (va != null) v = Evaluate(va.Value, on, ctx, va);
                else if (ve != null) v = Build(ve, ctx);
                if (v is DynamicResource d) v = TryLookup(d.Key, ctx, out var r) ? r : null;
                platforms.Add(new On { Platform = p.Split(',').Select(s => s.Trim()).ToList(), Value = v == null ? null : Coerce(v, t, on, ctx, null) });
            }
            return op;
        }

        static void Apply(XElement el, object obj, Ctx ctx, HashSet<string> used)
        {
            var xname = XAttr(el, "Name");
            if (xname != null) ctx.Scope.RegisterName(xname, obj);
            var children = el.Elements().Where(e => !(IsX(e.Name.Namespace) && e.Name.LocalName == "Arguments")).ToList();
            // Resources first, so that the attributes and children below can look them up.
            foreach (var pe in children.Where(e => e.Name.LocalName.EndsWith(".Resources")).ToList())
            {
                SetPropertyElement(pe, obj, ctx);
                children.Remove(pe);
            }
            var attrs = Attrs(el).Where(a => used?.Contains(a.Name.LocalName) != true).ToList();
            if (obj is Setter setter) { ApplySetter(el, setter, attrs, children, ctx); return; }
            foreach (var a in attrs)
            {
                try { SetAttribute(el, obj, a, ctx); }
                catch (Exception e) { throw Error(ctx, a, $"attribute '{a.Name.LocalName}' on <{el.Name.LocalName}>", e); }
            }
            var content = new List<XElement>();
            foreach (var c in children)
            {
                if (c.Name.LocalName.Contains(".")) SetPropertyElement(c, obj, ctx);
                else content.Add(c);
            }
            if (content.Count == 0)
            {
                var text = el.HasElements ? null : el.Value.Trim();
                var cp = string.IsNullOrEmpty(text) || IsX(el.Name.Namespace) ? null : ContentPropertyName(obj.GetType());
                if (cp != null) SetMember(obj, cp, text, el, ctx);
                return;
            }
            if (obj is ResourceDictionary || (obj is IList && !(obj is BindableObject)))
            {
                foreach (var c in content) AddTo(obj, Build(c, ctx), XAttr(c, "Key"), c, ctx);
                return;
            }
            var prop = ContentPropertyName(obj.GetType()) ?? new[] { "Content", "Children", "Setters", "Items" }.FirstOrDefault(n => obj.GetType().GetProperty(n) != null)
                ?? throw Error(ctx, content[0], $"{obj.GetType().Name} has no content property for <{content[0].Name.LocalName}>");
            AssignChildren(obj, prop, content, ctx, content[0]);
        }

        static void ApplySetter(XElement el, Setter setter, List<XAttribute> attrs, List<XElement> children, Ctx ctx)
        {
            var pa = attrs.FirstOrDefault(a => a.Name.LocalName == "Property") ?? throw Error(ctx, el, "Setter without Property");
            var style = ctx.Stack.OfType<Style>().LastOrDefault();
            var pname = pa.Value.Trim();
            Type owner = style?.TargetType;
            if (pname.Contains("."))
            {
                owner = ResolveTypeName(pname.Substring(0, pname.LastIndexOf('.')), el, ctx);
                pname = pname.Substring(pname.LastIndexOf('.') + 1);
            }
            var bp = owner == null ? null : FindBindableProperty(owner, pname);
            setter.Property = bp ?? throw Error(ctx, pa, $"Setter Property '{pa.Value}': no bindable property on {owner?.Name ?? "(no TargetType)"}");
            var va = attrs.FirstOrDefault(a => a.Name.LocalName == "Value");
            object v = null;
            if (va != null) v = Evaluate(va.Value, el, ctx, va);
            else
            {
                var ve = children.FirstOrDefault(e => e.Name.LocalName.EndsWith(".Value"))?.Elements().FirstOrDefault() ?? children.FirstOrDefault();
                if (ve != null) v = Build(ve, ctx);
            }
            try { setter.Value = v is BindingBase || v is DynamicResource || v == null ? v : Coerce(v, bp.ReturnType, el, ctx, owner); }
            catch (Exception e) { throw Error(ctx, va ?? (IXmlLineInfo)el, $"Setter {pa.Value}", e); }
        }

        static string ContentPropertyName(Type t)
        {
            for (; t != null; t = t.GetTypeInfo().BaseType)
                foreach (var a in t.GetTypeInfo().GetCustomAttributes(false))
                    if (a.GetType().Name == "ContentPropertyAttribute")
                        return (string)a.GetType().GetProperty("Name").GetValue(a);
            return null;
        }

        static void SetPropertyElement(XElement pe, object obj, Ctx ctx)
        {
            var n = pe.Name.LocalName;
            var prop = n.Substring(n.LastIndexOf('.') + 1);
            var kids = pe.Elements().ToList();
            if (Prop(obj.GetType(), prop) == null && FindBindableProperty(obj.GetType(), prop) == null)
            {
                // attached property element, e.g. <Grid.Row>1</Grid.Row>
                var owner = ResolveType(pe.Name.Namespace, n.Substring(0, n.LastIndexOf('.')), null, ctx, pe);
                var bp = FindBindableProperty(owner, prop) ?? throw Error(ctx, pe, $"No attached property {n}");
                var v = kids.Count > 0 ? Build(kids[0], ctx) : (object)pe.Value.Trim();
                ((BindableObject)obj).SetValue(bp, Coerce(v, bp.ReturnType, pe, ctx, owner));
                return;
            }
            try
            {
                if (kids.Count == 0) { if (pe.Value.Trim().Length > 0) SetMember(obj, prop, pe.Value.Trim(), pe, ctx); return; }
                AssignChildren(obj, prop, kids, ctx, pe);
            }
            catch (Exception e) { throw Error(ctx, pe, $"<{n}>", e); }
        }

        // Sets a single child as the property's value, or adds the children to the collection the property holds.
        static void AssignChildren(object obj, string prop, List<XElement> kids, Ctx ctx, IXmlLineInfo li)
        {
            var pi = Prop(obj.GetType(), prop);
            var ptype = pi?.PropertyType ?? FindBindableProperty(obj.GetType(), prop)?.ReturnType
                ?? throw Error(ctx, li, $"No property {prop} on {obj.GetType().Name}");
            if (typeof(ResourceDictionary).IsAssignableFrom(ptype) && !(kids.Count == 1 && kids[0].Name.LocalName == "ResourceDictionary" && XAttr(kids[0], "Key") == null))
            {
                var rd = (ResourceDictionary)pi.GetValue(obj);
                if (rd == null) pi.SetValue(obj, rd = new ResourceDictionary());
                ctx.Stack.Add(rd);
                try { foreach (var k in kids) AddTo(rd, Build(k, ctx), XAttr(k, "Key"), k, ctx); }
                finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
                return;
            }
            if (kids.Count == 1)
            {
                var v = Build(kids[0], ctx);
                if (v == null || ptype.IsInstanceOfType(v) || FindImplicit(v.GetType(), ptype) != null || !IsCollection(ptype))
                {
                    SetMember(obj, prop, v, kids[0], ctx);
                    return;
                }
                AddTo(pi.GetValue(obj) ?? throw Error(ctx, li, $"{prop} is null"), v, XAttr(kids[0], "Key"), kids[0], ctx);
                return;
            }
            var coll = pi?.GetValue(obj) ?? throw Error(ctx, li, $"{obj.GetType().Name}.{prop} is not a collection");
            foreach (var k in kids) AddTo(coll, Build(k, ctx), XAttr(k, "Key"), k, ctx);
        }

        static bool IsCollection(Type t) => typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string);

        static void AddTo(object coll, object item, string key, XElement el, Ctx ctx)
        {
            if (coll is ResourceDictionary rd)
            {
                if (key != null) rd.Add(key, item);
                else if (item is ResourceDictionary md) rd.MergedDictionaries.Add(md);
                else if (item is Style s) rd.Add(s);
                else throw Error(ctx, el, $"Resource <{el.Name.LocalName}> without x:Key");
                return;
            }
            if (coll is IList list) { list.Add(item); return; }
            var add = coll.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (item == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(item)))
                ?? throw Error(ctx, el, $"Cannot add <{el.Name.LocalName}> to {coll.GetType().Name}");
            add.Invoke(coll, new[] { item });
        }

        // ---- attributes ----
        static void SetAttribute(XElement el, object obj, XAttribute a, Ctx ctx)
        {
            var name = a.Name.LocalName;
            if (name.Contains("."))
            {
                var owner = ResolveType(a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : a.Name.Namespace, name.Substring(0, name.LastIndexOf('.')), null, ctx, a);
                var pname = name.Substring(name.LastIndexOf('.') + 1);
                var bp = FindBindableProperty(owner, pname);
                var v = Evaluate(a.Value, el, ctx, a);
                if (bp != null && obj is BindableObject bo) { SetBindable(bo, bp, v, el, ctx); return; }
                var set = owner.GetMethod("Set" + pname, BindingFlags.Public | BindingFlags.Static) ?? throw Error(ctx, a, $"No attached property {name}");
                set.Invoke(null, new[] { obj, Coerce(v, set.GetParameters()[1].ParameterType, el, ctx, owner) });
                return;
            }
            var ev = obj.GetType().GetEvent(name);
            if (ev != null)
            {
                var m = FindMethod(ctx.Root.GetType(), a.Value.Trim()) ?? throw Error(ctx, a, $"No method {a.Value} on {ctx.Root.GetType().Name} for event {name}");
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, ctx.Root, m));
                return;
            }
            SetMember(obj, name, Evaluate(a.Value, el, ctx, a), el, ctx);
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null; t = t.GetTypeInfo().BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderByDescending(x => x.GetParameters().Length == 2).FirstOrDefault(); // the (sender, args) overload
                if (m != null) return m;
            }
            return null;
        }

        static BindableProperty FindBindableProperty(Type t, string name) =>
            (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null)
             ?? t.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null)) as BindableProperty;

        static void SetBindable(BindableObject bo, BindableProperty bp, object v, XElement el, Ctx ctx)
        {
            if (v is DynamicResource d) bo.SetDynamicResource(bp, d.Key);
            else if (v is BindingBase b && !typeof(BindingBase).IsAssignableFrom(bp.ReturnType)) bo.SetBinding(bp, b);
            else bo.SetValue(bp, Coerce(v, bp.ReturnType, el, ctx, bo.GetType()));
        }

        // Sets a member from an attribute value, a markup extension result or a built child.
        static void SetMember(object obj, string name, object v, XElement el, Ctx ctx)
        {
            var bp = FindBindableProperty(obj.GetType(), name);
            if (bp != null && obj is BindableObject bo && !bp.IsReadOnly) { SetBindable(bo, bp, v, el, ctx); return; }
            var pi = Prop(obj.GetType(), name);
            if (pi == null || !pi.CanWrite || pi.SetMethod?.IsPublic != true)
                throw new MissingMemberException($"no settable property, bindable property or event '{name}' on {obj.GetType().FullName}");
            if (v is DynamicResource d && !TryLookup(d.Key, ctx, out v)) return;
            pi.SetValue(obj, Coerce(v, pi.PropertyType, el, ctx, obj.GetType()));
        }

        // ---- markup extensions ----
        static object Evaluate(string s, XElement el, Ctx ctx, IXmlLineInfo li)
        {
            if (s.StartsWith("{}")) return s.Substring(2);
            var t = s.Trim();
            if (!t.StartsWith("{") || !t.EndsWith("}")) return s;
            var inner = t.Substring(1, t.Length - 2).Trim();
            int sp = 0;
            while (sp < inner.Length && !char.IsWhiteSpace(inner[sp]) && inner[sp] != ',') sp++;
            var ext = inner.Substring(0, sp);
            var positional = new List<object>();
            var named = new Dictionary<string, object>();
            foreach (var part in SplitTop(inner.Substring(sp)))
            {
                int eq = TopEquals(part);
                var val = eq < 0 ? part : part.Substring(eq + 1).Trim();
                object v = val.StartsWith("'") && val.EndsWith("'") && val.Length >= 2 ? val.Substring(1, val.Length - 2)
                    : val.StartsWith("{") ? Evaluate(val, el, ctx, li) : val;
                if (eq < 0) positional.Add(v); else named[part.Substring(0, eq).Trim()] = v;
            }
            string First(string key) => (named.TryGetValue(key, out var v) ? v : positional.FirstOrDefault()) as string;
            // Only the built-in extension names below are known. Xamarin.Forms would also resolve
            // a prefixed name to a custom IMarkupExtension type, which here ends in the
            // unknown-extension error.
            switch (ext.Substring(ext.IndexOf(':') + 1))
            {
                case "Binding":
                    var b = new Binding { Path = First("Path") ?? "." };
                    foreach (var kv in named.Where(kv => kv.Key != "Path")) SetMember(b, kv.Key, kv.Value, el, ctx);
                    return b;
                case "StaticResource":
                    var key = First("Key");
                    if (TryLookup(key, ctx, out var res)) return res;
                    throw Error(ctx, li, $"StaticResource not found for key {key}");
                case "DynamicResource": return new DynamicResource(First("Key"));
                case "Static":
                    var member = First("Member");
                    int dot = member.LastIndexOf('.');
                    var st = ResolveTypeName(member.Substring(0, dot), el, ctx);
                    var mn = member.Substring(dot + 1);
                    const BindingFlags sf = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                    var fi = st.GetField(mn, sf);
                    if (fi != null) return fi.GetValue(null);
                    return (st.GetProperty(mn, sf) ?? throw Error(ctx, li, $"No static member {member}")).GetValue(null);
                case "Null": return null;
                case "Type": return ResolveTypeName(First("TypeName"), el, ctx);
                case "Reference": return ctx.FindByName(First("Name")) ?? throw Error(ctx, li, $"x:Reference {First("Name")} not found");
                case "OnPlatform":
                case "OnIdiom":
                    // OnIdiom always takes the Phone value, else Default, whatever the device.
                    // Xamarin.Forms picks the value from Device.Idiom.
                    var pick = ext.EndsWith("OnPlatform") ? Device.RuntimePlatform : "Phone";
                    return named.TryGetValue(pick, out var pv) ? pv : named.TryGetValue("Default", out pv) ? pv : null;
                default: throw Error(ctx, li, $"Unknown markup extension {{{ext}}}");
            }
        }

        static IEnumerable<string> SplitTop(string s)
        {
            int depth = 0, start = 0; bool q = false;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0 && !q))
                {
                    var p = s.Substring(start, i - start).Trim();
                    if (p.Length > 0) yield return p;
                    start = i + 1;
                }
                else if (s[i] == '\'') q = !q;
                else if (!q && s[i] == '{') depth++;
                else if (!q && s[i] == '}') depth--;
            }
        }

        static int TopEquals(string part)
        {
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i] == '{' || part[i] == '\'') return -1;
                if (part[i] == '=') return i;
            }
            return -1;
        }

        // StaticResource lookup: elements being built (innermost first), the root's parents, then the application.
        static bool TryLookup(string key, Ctx ctx, out object value)
        {
            for (int i = ctx.Stack.Count - 1; i >= 0; i--)
                if (TryGet(ResourcesOf(ctx.Stack[i]), key, out value)) return true;
            for (var e = (ctx.Root as Element)?.Parent; e != null; e = e.Parent)
                if (TryGet(ResourcesOf(e), key, out value)) return true;
            return TryGet(Application.Current?.Resources, key, out value);
        }

        static ResourceDictionary ResourcesOf(object o) =>
            o as ResourceDictionary ?? (o is IResourcesProvider rp ? (rp.IsResourcesCreated ? rp.Resources : null) : o == null ? null : Prop(o.GetType(), "Resources")?.GetValue(o) as ResourceDictionary);

        static bool TryGet(ResourceDictionary rd, string key, out object value)
        {
            value = null;
            if (rd == null) return false;
            if (rd.TryGetValue(key, out value)) return true;
            foreach (var md in rd.MergedDictionaries.Reverse()) if (TryGet(md, key, out value)) return true;
            return false;
        }

        // ---- type conversion ----
        static object Coerce(object v, Type t, XElement el, Ctx ctx, Type owner)
        {
            if (v == null) return t.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v is string s) return FromString(s.Trim(), u, el, ctx, owner);
            var op = FindImplicit(v.GetType(), u);
            if (op != null) return op.Invoke(null, new[] { v });
            if (u.GetTypeInfo().IsEnum) return Enum.ToObject(u, v);
            if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
            if (v is IConvertible) { var k = u.GetConstructor(new[] { typeof(double) }); if (k != null) return k.Invoke(new object[] { Convert.ToDouble(v, CultureInfo.InvariantCulture) }); }
            if (u == typeof(string)) return v.ToString();
            throw new InvalidCastException($"cannot convert {v.GetType().Name} to {t.Name}");
        }

        static MethodInfo FindImplicit(Type from, Type to) =>
            from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        static readonly char[] Comma = { ',' };

        static object FromString(string s, Type t, XElement el, Ctx ctx, Type owner)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.GetTypeInfo().IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            // Any double whose text is a NamedSize name, such as Large, becomes a named font size
            // here, not only properties declared with a font size converter as in Xamarin.Forms.
            // The owner type, Label when none is given, decides which size is returned.
            if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, inv, out _) && Enum.TryParse(s, out NamedSize size))
                return Device.GetNamedSize(size, owner ?? typeof(Label));
            if (t.GetTypeInfo().IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s, t, inv);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (t == typeof(DateTime)) return DateTime.Parse(s, inv);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(Type)) return ResolveTypeName(s, el, ctx);
            if (t == typeof(Color) && s.StartsWith("#")) return Color.FromHex(s);
            if (t == typeof(GridLength)) return ToGridLength(s);
            if (t == typeof(RowDefinitionCollection) || t == typeof(ColumnDefinitionCollection))
            {
                var coll = (IList)Activator.CreateInstance(t);
                foreach (var p in s.Split(Comma))
                    coll.Add(t == typeof(RowDefinitionCollection) ? (object)new RowDefinition { Height = ToGridLength(p.Trim()) } : new ColumnDefinition { Width = ToGridLength(p.Trim()) });
                return coll;
            }
            if (typeof(ImageSource).IsAssignableFrom(t) && t.IsAssignableFrom(typeof(FileImageSource)) || t == typeof(UriImageSource))
                return Uri.TryCreate(s, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") && t.IsAssignableFrom(typeof(UriImageSource))
                    ? ImageSource.FromUri(uri) : ImageSource.FromFile(s);
            if (t == typeof(IList<string>) || t == typeof(List<string>)) return s.Split(Comma).Select(x => x.Trim()).ToList();
            var tc = TypeDescriptor.GetConverter(t);
            if (tc != null && tc.GetType() != typeof(TypeConverter) && tc.CanConvertFrom(typeof(string))) return tc.ConvertFromInvariantString(s);
            var name = s.StartsWith(t.Name + ".") ? s.Substring(t.Name.Length + 1) : s;
            const BindingFlags sf = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var fi = t.GetFields(sf).FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) && t.IsAssignableFrom(f.FieldType));
            if (fi != null) return fi.GetValue(null);
            var sp = t.GetProperties(sf).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && t.IsAssignableFrom(p.PropertyType));
            if (sp != null) return sp.GetValue(null);
            var parts = s.Split(Comma).Select(x => x.Trim()).ToArray();
            if (parts.All(x => double.TryParse(x, NumberStyles.Float, inv, out _)))
            {
                var k = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length && c.GetParameters().All(p => p.ParameterType == typeof(double)));
                if (k != null) return k.Invoke(parts.Select(x => (object)double.Parse(x, inv)).ToArray());
            }
            var op = FindImplicit(typeof(string), t);
            if (op != null) return op.Invoke(null, new object[] { s });
            throw new FormatException($"cannot convert \"{s}\" to {t.Name}");
        }

        static GridLength ToGridLength(string s)
        {
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }
}
