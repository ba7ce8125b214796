// Stand-in for the NVelocity template engine (namespaces NVelocity, NVelocity.App, NVelocity.Context),
// which no registry serves: an engine that loads templates from the folder set as
// "file.resource.loader.path", a context of named values, and a template whose Merge writes the text
// with each $name / ${name} replaced by the context's value ($!name gives "" for an unknown name;
// an unknown $name stays as written, as Velocity leaves it). Only the members the client calls.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace NVelocity.Context
{
    public interface IContext
    {
        object Put(string key, object value);
        object Get(string key);
        bool ContainsKey(object key);
    }
}

namespace NVelocity
{
    using NVelocity.Context;

    public class VelocityContext : IContext
    {
        private readonly Hashtable values = new Hashtable();

        public object Put(string key, object value)
        {
            object old = values[key];
            values[key] = value;
            return old;
        }

        public object Get(string key)
        {
            return values[key];
        }

        public bool ContainsKey(object key)
        {
            return values.ContainsKey(key);
        }
    }

    public class Template
    {
        private readonly string text;

        public Template(string text)
        {
            this.text = text;
        }

        public void Merge(IContext context, TextWriter writer)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c != '$' || i + 1 >= text.Length)
                {
                    writer.Write(c);
                    i++;
                    continue;
                }
                int p = i + 1;
                bool quiet = text[p] == '!';
                if (quiet) p++;
                bool braced = p < text.Length && text[p] == '{';
                if (braced) p++;
                int start = p;
                while (p < text.Length && (char.IsLetterOrDigit(text[p]) || text[p] == '_' || text[p] == '-'))
                    p++;
                string name = text.Substring(start, p - start);
                if (name.Length == 0 || !char.IsLetter(name[0]) || (braced && (p >= text.Length || text[p] != '}')))
                {
                    writer.Write(c);
                    i++;
                    continue;
                }
                if (braced) p++;
                if (context.ContainsKey(name))
                    writer.Write(Convert.ToString(context.Get(name)));
                else if (!quiet)
                    writer.Write(text.Substring(i, p - i));
                i = p;
            }
        }
    }
}

namespace NVelocity.App
{
    public class VelocityEngine
    {
        private readonly Hashtable properties = new Hashtable();

        public void SetProperty(string key, object value)
        {
            properties[key] = value;
        }

        public void Init()
        {
        }

        /// <summary>Reads the template from the loader path in the given encoding.</summary>
        public Template GetTemplate(string name, string encoding)
        {
            string dir = properties["file.resource.loader.path"] as string;
            string path = dir == null ? name : Path.Combine(dir, name);
            return new Template(File.ReadAllText(path, Encoding.GetEncoding(encoding)));
        }
    }
}
