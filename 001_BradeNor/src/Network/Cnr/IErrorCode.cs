/*
 * Declares an error code contract with an editable description and attached data, rendered either
 * by default or through a supplied renderer.
 */
namespace BradeNor.Network.Cnr
{
    public interface IErrorCode
    {
        string Description { get; set; }

        object RelatedData { get; set; }

        string Render();
        string RenderErrorCodeValue();

        string Render(CnrDataRendererBase renderer);
        string RenderErrorCodeValue(CnrDataRendererBase renderer);

    }
}
