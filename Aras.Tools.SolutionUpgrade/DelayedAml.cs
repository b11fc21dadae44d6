namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// An AML fragment held back by the delayed resolution manager, with the item it belongs to.
    /// A fragment made without a parent gets an empty one, so it matches no added item.
    /// </summary>
    public class DelayedAml
    {
        public DelayedAml(string aml) : this(aml, new Parent(string.Empty, string.Empty))
        {
        }

        public DelayedAml(string aml, Parent parent)
        {
            Aml = aml;
            ParentInfo = parent;
        }

        public string Aml { get; }

        public Parent ParentInfo { get; }

        public class Parent
        {
            public Parent(string type, string id)
            {
                Type = type;
                Id = id;
            }

            public string Type { get; }

            public string Id { get; }
        }
    }
}
