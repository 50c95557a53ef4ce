namespace Tridion.Remoting.Contracts
{
    /// <summary>
    /// Marks an object that carries data across the remoting boundary.
    /// </summary>
    public interface IValueObject
    {
    }
}
