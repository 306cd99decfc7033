namespace Kingdee.Erp.Base.Workflow.Model
{
    /// <summary>
    /// 缺省的访问级别
    /// </summary>
    public enum AccessLevel
    {
        Private,
        Public
    };

    /// <summary>
    /// 活动执行方式
    /// </summary>
    public enum ExecutionMode
    {
        Asynchr,
        Synchr
    }

    /// <summary>
    /// 参数传递模式
    /// </summary>
    public enum FormalParameterMode
    {
        In,
        Out,
        InOut
    }

    /// <summary>
    /// 工具的类型
    /// </summary>
    public enum ToolType
    {
        Application,
        Procedure
    }

    /// <summary>
    /// 实例化方式，可为单用户和多用户
    /// </summary>
    public enum InstantiationMode
    {
        Once,
        Multiple
    }

    /// <summary>
    /// 参与实体类型,可多选
    /// </summary>
    public enum ParticipantType
    {
        ResourceSet,
        Resource,
        Role,
        OrganizationalUnit,
        OrganizationalUnitPrincipal,
        OrganizationalUnitNotIncludeSubOrg,
        Human,
        System,
        Relation,
        Position
    }

    /// <summary>
    /// 参与者关系类型
    /// </summary>
    public enum RelationType
    {
        /// <summary>
        /// 上级
        /// </summary>
        Supervisor = 1,

        /// <summary>
        /// 下级
        /// </summary>
        Subordinate = 2,

        /// <summary>
        /// 上上级
        /// </summary>
        IndirectSupervisor = 4,

        /// <summary>
        /// 同事
        /// </summary>
        Confrere = 8,

        /// <summary>
        /// 自己
        /// </summary>
        Self = 16,
    }

    /// <summary>
    /// 与参与者关系类型
    /// </summary>
    public enum RelationRefercenceType
    {
        ActivityPerformer,
        ProcessInitator,
        Variant,
        Employee,
        Position
    }

    /// <summary>
    /// 基础数据类型
    /// </summary>
    public enum BasicTypes
    {
        String,
        Float,
        Integer,
        Reference,
        DateTime,
        Boolean,
        Performer
    }

    public enum ImplementationType
    {
        /// <summary>
        /// 无自动机制
        /// </summary>
        No,
        /// <summary>
        /// 由指定的工具启动
        /// </summary>
        Tool,
        /// <summary>
        /// 触发指定的子流程
        /// </summary>
        SubFlow,
        /// <summary>
        /// 由人工执行
        /// </summary>
        Manual
    }

    /// <summary>
    /// 一致性等级.这里的定义并不是XPDL1.0的功能，而是根据国内应用的需求而添加的（如果要支持工作流的单据撤销功能，就不能应用块结构的概念） 
    /// </summary>
    public enum ConformanceClass
    {
        /// <summary>
        /// Member order fixes the underlying integer values; reordering changes any value stored as
        /// a number.
        /// </summary>
        NonBlocked,
        FullBlocked,
        LoopBlocked
    }

    public enum PublicationStatus
    {
        UnderRevision,
        Released,
        UnderTest
    }

    /// <summary>
    /// 自动触发工具所具备的触发模式。
    /// </summary>
    public enum AutomationMode
    {
        /// <summary>
        /// 自动执行。
        /// </summary>
        Automatic,
        /// <summary>
        /// 手动执行。
        /// </summary>
        Manual
    }

    /// <summary>
    /// 持续时间单位
    /// </summary>
    public enum DurationUnit
    {
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second
    }

    /// <summary>
    /// 活动类型，活动可含有多种类型特性 
    /// </summary>
	[ System.Flags ]
    public enum ActivityType
    {
        /// <summary>
        /// Flag values, so one activity can carry several of these types at once; each must stay a
        /// distinct power of two.
        /// </summary>
        NoImplementation = 1,/* 无自动触发机制*/

        Route = 2,/* 路由节点*/

        Tool = 4,/* 调用工具*/

        Subflow = 8,/* 子流程*/

        Block = 16,/* 块活动*/

        /// <summary>
        /// Combined mask 13 = NoImplementation(1) | Tool(4) | Subflow(8); Route and Block are left
        /// out, so test with a bitwise AND against this mask, not equality.
        /// </summary>
        Implementation = 13/* 自动执行活动（可执行活动） */
    }

    /// <summary>
    /// 条件类型 /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// Parsed from the Condition element's type; Otherwise and the exception kinds are set
        /// apart from a plain condition.
        /// </summary>
        Condition,
        Otherwise,
        Exception,
        DefaultException
    }

    /// <summary>
    /// 发送消息方式
    /// </summary>
	[System.Flags]
    public enum SendMessageMode
    {
        /// <summary>
        /// 不发送消息
        /// </summary>
        None = 0,      

        /// <summary>
        /// 发送完成消息（所有任务做完）
        /// </summary>
        All = 1,

        /// <summary>
        /// 发送消息分发消息
        /// </summary>
        Responsibles = 2,
		

		/// <summary>
		/// 前置实参发送给当前任务的参与者
		/// </summary>
		Performer = 8,

		/// <summary>
		/// 发送给流程发起人
		/// </summary>
        Initiator = 4,

        /// <summary>
        /// 发送给发放者
        /// </summary>
        Assigner = 16,
       

    }

    /// <summary>
    /// 连接分支类型
    /// </summary>
    public enum SplitType
    {
        /// <summary>
        /// Read case-insensitively from the Split element's Type attribute; Xor is the default when
        /// the element is absent.
        /// </summary>
        And,
        Xor,
		Manor
    }

    public enum JoinType
    {
        /// <summary>
        /// Read case-insensitively from the Join element's Type attribute; Xor is the default when
        /// the element is absent.
        /// </summary>
        And,
        Xor
    }

    /// <summary>
    /// 自动生成规则类型
    /// </summary>
    public enum AutoCreateRuleType
    {
        EveryYear,

        EveryMonth,

        EveryWeek,

        EveryDay,

        SeveralYear
    }

}
