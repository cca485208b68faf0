/*
 * Stand-in for the Spark view engine: the parsed template's nodes and the state they render with (the
 * view, the writer and the template's variables).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Spark.Rendering
{
    internal class RenderContext
    {
        private readonly List<Dictionary<string, object>> scopes = new List<Dictionary<string, object>>();

        public RenderContext(object view, TextWriter writer)
        {
            View = view;
            Writer = writer;
            PushScope();
        }

        public object View { get; private set; }

        public TextWriter Writer { get; private set; }

        public void PushScope()
        {
            scopes.Add(new Dictionary<string, object>());
        }

        public void PopScope()
        {
            scopes.RemoveAt(scopes.Count - 1);
        }

        public void SetVariable(string name, object value)
        {
            scopes[scopes.Count - 1][name] = value;
        }

        public bool TryGetVariable(string name, out object value)
        {
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (scopes[i].TryGetValue(name, out value))
                    return true;
            }
            value = null;
            return false;
        }
    }

    internal abstract class TemplateNode
    {
        public abstract void Render(RenderContext context);
    }

    internal class TextNode : TemplateNode
    {
        public TextNode(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override void Render(RenderContext context)
        {
            context.Writer.Write(Text);
        }
    }

    internal class BlockNode : TemplateNode
    {
        private readonly List<TemplateNode> children;

        public BlockNode(List<TemplateNode> children)
        {
            this.children = children;
        }

        public override void Render(RenderContext context)
        {
            foreach (TemplateNode child in children)
                child.Render(context);
        }
    }

    internal class OutputNode : TemplateNode
    {
        private readonly Expression expression;
        private readonly bool silent;

        public OutputNode(Expression expression, bool silent)
        {
            this.expression = expression;
            this.silent = silent;
        }

        public override void Render(RenderContext context)
        {
            object value;
            // Silent output swallows every exception here; in the real engine $!{} catches only
            // NullReferenceException, so other errors still surface.
            try
            {
                value = expression.Evaluate(context);
            }
            catch (Exception) when (silent)
            {
                return;
            }
            context.Writer.Write(Convert.ToString(value, CultureInfo.CurrentCulture));
        }
    }

    internal class VarNode : TemplateNode
    {
        private readonly string name;
        private readonly Expression expression;

        public VarNode(string name, Expression expression)
        {
            this.name = name;
            this.expression = expression;
        }

        public override void Render(RenderContext context)
        {
            context.SetVariable(name, expression.Evaluate(context));
        }
    }

    internal class EachNode : TemplateNode
    {
        private readonly string variable;
        private readonly Expression list;
        private readonly BlockNode body;

        public EachNode(string variable, Expression list, List<TemplateNode> body)
        {
            this.variable = variable;
            this.list = list;
            this.body = new BlockNode(body);
        }

        public override void Render(RenderContext context)
        {
            IEnumerable items = list.Evaluate(context) as IEnumerable;
            // A null or non-enumerable list renders nothing here, whereas the real engine's
            // generated foreach throws on a null list.
            if (items == null)
                return;
            List<object> all = items.Cast<object>().ToList();
            for (int i = 0; i < all.Count; i++)
            {
                context.PushScope();
                context.SetVariable(variable, all[i]);
                context.SetVariable(variable + "Index", i);
                context.SetVariable(variable + "Count", all.Count);
                context.SetVariable(variable + "IsFirst", i == 0);
                context.SetVariable(variable + "IsLast", i == all.Count - 1);
                body.Render(context);
                context.PopScope();
            }
        }
    }

    internal class IfNode : TemplateNode
    {
        private readonly Expression condition;
        private readonly BlockNode body;
        private readonly List<ElseNode> elses = new List<ElseNode>();

        public IfNode(Expression condition, List<TemplateNode> body)
        {
            this.condition = condition;
            this.body = new BlockNode(body);
        }

        public void AddElse(ElseNode node)
        {
            elses.Add(node);
        }

        public override void Render(RenderContext context)
        {
            if (Expression.IsTrue(condition.Evaluate(context)))
            {
                body.Render(context);
                return;
            }
            foreach (ElseNode node in elses)
            {
                if (node.Condition == null || Expression.IsTrue(node.Condition.Evaluate(context)))
                {
                    node.Render(context);
                    return;
                }
            }
        }
    }

    internal class ElseNode : TemplateNode
    {
        private readonly BlockNode body;

        public ElseNode(Expression condition, List<TemplateNode> body)
        {
            Condition = condition;
            this.body = new BlockNode(body);
        }

        public Expression Condition { get; private set; }

        public override void Render(RenderContext context)
        {
            body.Render(context);
        }
    }
}
