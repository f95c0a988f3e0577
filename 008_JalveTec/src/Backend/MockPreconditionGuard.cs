namespace JalveTec.Backend
{
    /// <summary>
    /// Accepts any path, including null or empty, without checking the service.
    /// </summary>
    public class MockPreconditionGuard : ITpacPreconditionGuard
    {
        public void Guard(string path)
        {
            // nothing to do here
        }
    }
}
