namespace LanleDor.BeltaBex.DAL.Model
{
    public class EmailAddress
    {
        public string AddressString { get; set; }

        public override string ToString()
        {
            return AddressString;
        }
    }
}
