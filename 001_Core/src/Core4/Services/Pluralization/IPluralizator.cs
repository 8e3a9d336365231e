namespace STAmina.Core4.Services.Pluralization
{
    public interface IPluralizator
    {
        string Pluralize(int number, string v1, string v2, string v3);
    }
}
