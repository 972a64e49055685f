namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class InstanceUpdateParams
    {
        private string _name;

        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Leaves Name null until the property is set.
        /// </summary>
        public InstanceUpdateParams()
        {
        }

        public InstanceUpdateParams(string name)
        {
            _name = name;
        }
    }
}
