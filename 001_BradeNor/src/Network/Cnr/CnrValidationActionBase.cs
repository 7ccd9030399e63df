/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace BradeNor.Network.Cnr;

public class CnrValidationActionBase
{
  public CnrValidationActionBase()
  {
  }
}
