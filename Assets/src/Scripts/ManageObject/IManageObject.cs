namespace Assets.Scripts.ManageObject
{
    /// <summary>
    /// A manager held by ManageObjectFacade: set up once, torn down when its scene objects go.
    /// </summary>
    public interface IManageObject
    {
        void Initialize();

        void UnInitialize();
    }
}
