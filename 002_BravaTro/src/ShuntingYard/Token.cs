namespace ShuntingYard
{
    public enum TokenType
    {
        None,
        Integer,
        Double,
        Symbol,
        String
    }
}
