/*
 * Declares a three-step parsing contract: start, set each parameter by id, then finish.
 */
using System.Windows.Forms;
using velrara.pdc;

namespace velrara.datacapture
{
  interface ApplyTo
  {
    void StartParsing();

    void SetParameter(string id, string strValue, string valueNum, bool typeIsString);

    void FinishParsing();
  }
}
