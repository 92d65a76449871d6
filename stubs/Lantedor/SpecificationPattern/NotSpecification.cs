// Stand-in for the framework's specification pattern (the framework assembly is not here): the opposite of a rule.
namespace Lantedor.SpecificationPattern
{
    public class NotSpecification<T> : CompositeSpecification<T>
    {
        private readonly ISpecification<T> m_inner;

        public NotSpecification(ISpecification<T> inner)
        {
            m_inner = inner;
        }

        public override bool IsSatisfiedBy(T candidate)
        {
            return !m_inner.IsSatisfiedBy(candidate);
        }
    }
}
