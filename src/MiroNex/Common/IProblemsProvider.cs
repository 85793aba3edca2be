/*
 * Contract for saving a detected problem and asynchronously querying stored problems by filter.
 */
using MiroNex.ProblemsDetector;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiroNex.Common
{   
	public interface IProblemsProvider
	{
		void SaveProblem(Problem problem);

		Task<List<Problem>> GetFilteredProblems(ProblemFilterInfo problemFilter);
	}
}
