// Stand-in for the framework's specification pattern (the framework assembly is not here): a rule an object satisfies or not,
// combined with And, Or and Not.
namespace Lantedor.SpecificationPattern
{
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T candidate);

        ISpecification<T> And(ISpecification<T> other);

        ISpecification<T> Or(ISpecification<T> other);

        ISpecification<T> Not();
    }
}
