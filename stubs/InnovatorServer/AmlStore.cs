// Stand-in for the PLM server, for running here: one database held in memory. It answers AML
// get/add/edit/merge/delete/lock/unlock on stored <Item> elements; any other action (a server
// method) is refused with a fault, as this stand-in runs no server-side code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace InnovatorServer
{
    /// <summary>A SOAP fault: code "0" means nothing was found.</summary>
    public class AmlFault : Exception
    {
        public AmlFault(string code, string message) : base(message)
        {
            Code = code;
        }

        public string Code { get; }
    }

    public class AmlStore
    {
        private static readonly Regex WhereClause = new Regex(@"\G\s*(?:\[?[\w ]+\]?\.)?\[?(\w+)\]?\s*=\s*N?'((?:[^']|'')*)'\s*(?:and\b|$)", RegexOptions.IgnoreCase);

        private readonly XmlDocument _doc = new XmlDocument();
        private readonly List<XmlElement> _items = new List<XmlElement>();

        public AmlStore(XmlDocument seed)
        {
            foreach (XmlElement item in seed.DocumentElement.SelectNodes("Item"))
            {
                Store(item);
            }
        }

        /// <summary>The stored User with this login and password hash, or null.</summary>
        public XmlElement FindUser(string login, string passwordHash)
        {
            return _items.FirstOrDefault(i => i.GetAttribute("type") == "User" &&
                string.Equals(Prop(i, "login_name"), login, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Prop(i, "password"), passwordHash, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Runs every Item of an AML request; the answers are appended to result.</summary>
        public void Apply(XmlElement aml, XmlElement result, string userId)
        {
            IEnumerable<XmlElement> requests = aml.LocalName == "Item" ? new[] { aml } : aml.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Item");
            foreach (XmlElement request in requests.ToList())
            {
                foreach (XmlElement answer in Run(request, null, userId))
                {
                    result.AppendChild(result.OwnerDocument.ImportNode(answer, true));
                }
            }
        }

        #region Actions

        private List<XmlElement> Run(XmlElement request, string sourceId, string userId)
        {
            string type = request.GetAttribute("type");
            string action = request.GetAttribute("action");
            switch (action)
            {
                case "get":
                    List<XmlElement> found = Get(request, sourceId);
                    if (found.Count == 0)
                    {
                        throw new AmlFault("0", $"No items of type {type} found.");
                    }

                    return found;
                case "add":
                    return new List<XmlElement> { Answer(Add(request, sourceId, userId), request) };
                case "edit":
                case "update":
                    return Targets(request).Select(t => Answer(Edit(t, request, userId), request)).ToList();
                case "merge":
                    List<XmlElement> targets = Find(request);
                    return targets.Count == 0
                        ? new List<XmlElement> { Answer(Add(request, sourceId, userId), request) }
                        : targets.Select(t => Answer(Edit(t, request, userId), request)).ToList();
                case "delete":
                case "purge":
                    return Targets(request).Select(Delete).ToList();
                case "lock":
                case "unlock":
                    // Lock here never checks who holds the lock and simply overwrites
                    // locked_by_id, whereas the Aras server refuses with a fault to lock an item
                    // that another user holds.
                    return Targets(request).Select(t =>
                    {
                        SetProp(t, "locked_by_id", action == "lock" ? userId : string.Empty);
                        return Answer(t, request);
                    }).ToList();
                default:
                    throw new AmlFault("1", $"Action '{action}' on type {type} is a server method; this server runs no server-side code.");
            }
        }

        private List<XmlElement> Get(XmlElement request, string sourceId)
        {
            List<XmlElement> found = Find(request).Where(i => sourceId == null || Prop(i, "source_id") == sourceId).ToList();
            string[] select = Select(request);
            XmlElement relationships = request.SelectSingleNode("Relationships") as XmlElement;
            var answers = new List<XmlElement>();
            foreach (XmlElement item in found)
            {
                XmlElement answer = Output(item, select);
                if (relationships != null)
                {
                    XmlElement rels = (XmlElement)answer.AppendChild(_doc.CreateElement("Relationships"));
                    foreach (XmlElement relRequest in relationships.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Item"))
                    {
                        foreach (XmlElement rel in Get(relRequest, item.GetAttribute("id")))
                        {
                            rels.AppendChild(rel);
                        }
                    }
                }

                answers.Add(answer);
            }

            return answers;
        }

        private XmlElement Add(XmlElement request, string sourceId, string userId)
        {
            string id = request.GetAttribute("id");
            if (string.IsNullOrEmpty(id))
            {
                id = request.SelectSingleNode("id")?.InnerText;
            }

            if (!string.IsNullOrEmpty(id) && ById(id) != null)
            {
                throw new AmlFault("1", $"An item with id {id} already exists.");
            }

            XmlElement item = _doc.CreateElement("Item");
            item.SetAttribute("type", request.GetAttribute("type"));
            item.SetAttribute("id", string.IsNullOrEmpty(id) ? NewId() : id);
            if (sourceId != null)
            {
                SetProp(item, "source_id", sourceId);
            }

            SetProps(item, request, userId);
            item = Store(item);
            RunRelationships(item, request, userId);
            return item;
        }

        private XmlElement Edit(XmlElement item, XmlElement request, string userId)
        {
            SetProps(item, request, userId);
            RunRelationships(item, request, userId);
            return item;
        }

        private XmlElement Delete(XmlElement item)
        {
            string id = item.GetAttribute("id");
            _items.RemoveAll(i => i == item || Prop(i, "source_id") == id);
            XmlElement answer = _doc.CreateElement("Item");
            answer.SetAttribute("type", item.GetAttribute("type"));
            answer.SetAttribute("id", id);
            return answer;
        }

        private void RunRelationships(XmlElement item, XmlElement request, string userId)
        {
            foreach (XmlElement rel in request.SelectNodes("Relationships/Item"))
            {
                if (rel.GetAttribute("action") != "get")
                {
                    Run(rel, item.GetAttribute("id"), userId);
                }
            }
        }

        /// <summary>The whole item, or with doGetItem='0' just its type and id.</summary>
        private XmlElement Answer(XmlElement item, XmlElement request)
        {
            if (request.GetAttribute("doGetItem") != "0")
            {
                return Output(item, Select(request));
            }

            XmlElement answer = _doc.CreateElement("Item");
            answer.SetAttribute("type", item.GetAttribute("type"));
            answer.SetAttribute("id", item.GetAttribute("id"));
            return answer;
        }

        #endregion

        #region Matching

        /// <summary>The items an edit/delete/lock works on; none is a "nothing found" fault.</summary>
        private List<XmlElement> Targets(XmlElement request)
        {
            List<XmlElement> targets = Find(request);
            if (targets.Count == 0)
            {
                throw new AmlFault("0", $"No items of type {request.GetAttribute("type")} found.");
            }

            return targets;
        }

        /// <summary>Items of the request's type matching its id, idlist, where and property criteria.</summary>
        private List<XmlElement> Find(XmlElement request)
        {
            string type = request.GetAttribute("type");
            IEnumerable<XmlElement> items = _items.Where(i => i.GetAttribute("type") == type);
            string id = request.GetAttribute("id");
            if (!string.IsNullOrEmpty(id))
            {
                items = items.Where(i => i.GetAttribute("id") == id);
            }

            string idList = request.GetAttribute("idlist");
            if (!string.IsNullOrEmpty(idList))
            {
                var ids = new HashSet<string>(idList.Split(',').Select(s => s.Trim().Trim('\'')));
                items = items.Where(i => ids.Contains(i.GetAttribute("id")));
            }

            string where = request.GetAttribute("where");
            if (!string.IsNullOrEmpty(where))
            {
                List<KeyValuePair<string, string>> clauses = ParseWhere(where);
                items = items.Where(i => clauses.All(c => string.Equals(Prop(i, c.Key), c.Value, StringComparison.OrdinalIgnoreCase)));
            }

            string action = request.GetAttribute("action");
            if (action == "get" || action.Length == 0)
            {
                return items.Where(i => Matches(i, request)).ToList();
            }

            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(where) && string.IsNullOrEmpty(idList))
            {
                // A merge with nothing to match is an add.
                return action == "merge" ? new List<XmlElement>() : throw new AmlFault("1", $"An {action} of type {type} needs an id or a where.");
            }

            return items.ToList();
        }

        /// <summary>
        /// Reads only name='value' equalities joined by AND, which later match stored text
        /// case-insensitively; the Aras server hands the where clause to SQL, so OR, LIKE,
        /// comparisons or functions that it would run give a fault here.
        /// </summary>
        private static List<KeyValuePair<string, string>> ParseWhere(string where)
        {
            var clauses = new List<KeyValuePair<string, string>>();
            int at = 0;
            while (at < where.Length)
            {
                Match match = WhereClause.Match(where, at);
                if (!match.Success || match.Length == 0)
                {
                    throw new AmlFault("1", $"This server reads only where clauses of the form [Type].name='value' AND ...: {where}");
                }

                clauses.Add(new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value.Replace("''", "'")));
                at = match.Index + match.Length;
            }

            return clauses;
        }

        /// <summary>Every criterion child of the element holds.</summary>
        private bool Matches(XmlElement item, XmlElement criteria)
        {
            return criteria.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName != "Relationships").All(c => MatchOne(item, c));
        }

        private bool MatchOne(XmlElement item, XmlElement criterion)
        {
            switch (criterion.LocalName)
            {
                case "or":
                    return criterion.ChildNodes.OfType<XmlElement>().Any(c => MatchOne(item, c));
                case "and":
                    return Matches(item, criterion);
                case "not":
                    return !Matches(item, criterion);
            }

            string value = Prop(item, criterion.LocalName) ?? string.Empty;
            XmlElement nested = criterion.SelectSingleNode("Item") as XmlElement;
            if (nested != null)
            {
                return Find(nested).Any(i => i.GetAttribute("id") == value);
            }

            string wanted = criterion.InnerText;
            switch (criterion.GetAttribute("condition").ToLowerInvariant())
            {
                case "":
                case "eq":
                    return string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
                case "ne":
                    return !string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
                case "like":
                    return Regex.IsMatch(value, "^" + Regex.Escape(wanted).Replace("%", ".*").Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
                case "in":
                    return wanted.Split(',').Select(s => s.Trim().Trim('\'')).Contains(value, StringComparer.OrdinalIgnoreCase);
                case "is null":
                    return value.Length == 0;
                case "is not null":
                    return value.Length > 0;
                default:
                    throw new AmlFault("1", $"Condition '{criterion.GetAttribute("condition")}' is not read by this server.");
            }
        }

        #endregion

        #region Items

        private XmlElement Store(XmlElement source)
        {
            XmlElement item = (XmlElement)_doc.ImportNode(source, true);
            if (string.IsNullOrEmpty(item.GetAttribute("id")))
            {
                item.SetAttribute("id", NewId());
            }

            string id = item.GetAttribute("id");
            SetDefault(item, "id", id);
            SetDefault(item, "config_id", id);
            SetDefault(item, "is_current", "1");
            SetDefault(item, "generation", "1");
            SetDefault(item, "keyed_name", Prop(item, "name") ?? id);
            SetDefault(item, "locked_by_id", string.Empty);
            item.RemoveAttribute("action");
            _items.Add(item);
            return item;
        }

        /// <summary>Copies the request's properties; a nested Item becomes the id it gets or adds.</summary>
        private void SetProps(XmlElement item, XmlElement request, string userId)
        {
            foreach (XmlElement property in request.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName != "Relationships" && e.LocalName != "id"))
            {
                string lang = property.GetAttribute("xml:lang");
                XmlElement existing = item.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == property.LocalName && e.GetAttribute("xml:lang") == lang);
                XmlElement copy = (XmlElement)_doc.ImportNode(property, true);
                XmlElement nested = property.SelectSingleNode("Item") as XmlElement;
                if (nested != null)
                {
                    copy.InnerText = nested.GetAttribute("action") == "get" || string.IsNullOrEmpty(nested.GetAttribute("action"))
                        ? Find(nested).Select(i => i.GetAttribute("id")).FirstOrDefault() ?? string.Empty
                        : Run(nested, null, userId).First().GetAttribute("id");
                }

                if (existing != null)
                {
                    item.ReplaceChild(copy, existing);
                }
                else
                {
                    item.AppendChild(copy);
                }
            }
        }

        /// <summary>A copy of the item with only the selected properties; related_id holds the related Item.</summary>
        private XmlElement Output(XmlElement item, string[] select)
        {
            XmlElement answer = (XmlElement)item.CloneNode(true);
            foreach (XmlElement property in answer.ChildNodes.OfType<XmlElement>().ToList())
            {
                if (property.LocalName == "password" || (select != null && !select.Contains(property.LocalName)))
                {
                    answer.RemoveChild(property);
                }
                else if (property.LocalName == "related_id" && ById(property.InnerText) is XmlElement related)
                {
                    property.InnerText = string.Empty;
                    property.AppendChild(Output(related, null));
                }
            }

            return answer;
        }

        private static string[] Select(XmlElement request)
        {
            string select = request.GetAttribute("select");
            if (string.IsNullOrWhiteSpace(select))
            {
                return null;
            }

            // Sub-selects "(...)" and filters "[...]" are dropped; only the names count.
            select = Regex.Replace(select, @"\([^)]*\)|\[[^\]]*\]", string.Empty);
            return select.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        private XmlElement ById(string id)
        {
            return string.IsNullOrEmpty(id) ? null : _items.FirstOrDefault(i => i.GetAttribute("id") == id);
        }

        private static string Prop(XmlElement item, string name)
        {
            if (name == "id")
            {
                return item.GetAttribute("id");
            }

            return item.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name && !e.HasAttribute("xml:lang"))?.InnerText;
        }

        private void SetProp(XmlElement item, string name, string value)
        {
            XmlElement property = item.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name && !e.HasAttribute("xml:lang"))
                                  ?? (XmlElement)item.AppendChild(_doc.CreateElement(name));
            property.InnerText = value;
        }

        private void SetDefault(XmlElement item, string name, string value)
        {
            if (Prop(item, name) == null || (name == "id" && item.SelectSingleNode("id") == null))
            {
                SetProp(item, name, value);
            }
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        #endregion
    }
}
