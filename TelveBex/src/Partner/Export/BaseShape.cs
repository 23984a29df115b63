/*
 * Base record for exported rows, holding an Id and a Name that start as empty strings and carry
 * DisplayOrder 0 and 1, ahead of subclass fields.
 */
namespace TelveBex.Partner.Export
{
    class BaseShape
    {
        private string _Id;
        private string _Name;

        public BaseShape()
        {
            _Id = string.Empty;
            _Name = string.Empty;
        }

        [DisplayOrder(0)]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [DisplayOrder(1)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
