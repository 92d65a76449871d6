// Stand-in for the framework's specification pattern (the framework assembly is not here): both rules.
namespace Lantedor.SpecificationPattern
{
    public class AndSpecification<T> : CompositeSpecification<T>
    {
        private readonly ISpecification<T> m_left;
        private readonly ISpecification<T> m_right;

        public AndSpecification(ISpecification<T> left, ISpecification<T> right)
        {
            m_left = left;
            m_right = right;
        }

        public override bool IsSatisfiedBy(T candidate)
        {
            return m_left.IsSatisfiedBy(candidate) && m_right.IsSatisfiedBy(candidate);
        }
    }
}
