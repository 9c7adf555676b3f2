-- The tables, view, function and procedures that the services in src/ query.

create table entity_master (
    entity_id serial primary key,
    entity_name text not null,
    entity_desc text,
    is_active boolean not null default true
);

create table course_master (
    course_id serial primary key,
    entity_id int not null references entity_master(entity_id),
    course_name text not null,
    display_name text,
    is_active boolean not null default true
);

create table subject_master (
    subject_id serial primary key,
    course_id int not null references course_master(course_id),
    subject_name text not null,
    display_name text,
    category text,
    is_active boolean not null default true
);

create table student_master (
    student_id serial primary key,
    unique_key text not null unique,
    mobile text not null,
    first_name text,
    last_name text,
    otp text,
    is_active boolean not null default true
);

create table student_course_map (
    student_id int not null references student_master(student_id),
    course_id int not null references course_master(course_id),
    is_active boolean not null default true
);

create table student_subject_map (
    student_id int not null references student_master(student_id),
    subject_id int not null references subject_master(subject_id),
    is_active boolean not null default true,
    unique (student_id, subject_id)
);

create table student_notes (
    note_id serial primary key,
    student_id int not null,
    content_header text,
    content_text text,
    timestamp timestamp not null default current_timestamp,
    is_active boolean not null default true
);

create table subject_chapters (
    chapter_id serial primary key,
    course_name text not null,
    subject_name text not null,
    chapter_name text not null,
    display_name text,
    file_path text,
    sort_order int not null default 0,
    is_active boolean not null default true
);

create table keyword_context_map (
    keyword_id serial primary key,
    entity_name text not null,
    course_name text not null,
    subject_name text not null,
    keyword_text text not null,
    sort_order int not null default 0,
    is_active boolean not null default true
);

create table product_videos (
    video_id serial primary key,
    header_content text,
    short_content text,
    long_content text,
    video_path text,
    created_on timestamp not null default current_timestamp,
    is_active boolean not null default true
);

create view view_user_subject_list as
select sub.subject_id, sub.subject_name, sub.display_name as subject_display_name,
       cm.course_name, sub.is_active as subject_status
from subject_master sub
    inner join course_master cm on cm.course_id = sub.course_id;

create function get_student_accounts(p_mobile text, p_token text)
returns table (first_name text, last_name text, mobile text, subjects text)
language sql as $$
    select s.first_name, s.last_name, s.mobile,
           string_agg(sub.display_name, ', ' order by sub.display_name)
    from student_master s
        left join student_subject_map map on map.student_id = s.student_id and map.is_active = true
        left join subject_master sub on sub.subject_id = map.subject_id
    where s.mobile = p_mobile and s.is_active = true
      and exists (select 1 from student_master o where o.unique_key = p_token and o.mobile = p_mobile and o.is_active = true)
    group by s.student_id
$$;

create procedure usp_student_addsubject(p_subjects text, p_token text)
language sql as $$
    insert into student_subject_map (student_id, subject_id, is_active)
    select distinct s.student_id, trim(id)::int, true
    from student_master s, unnest(string_to_array(p_subjects, ',')) as id
    where s.unique_key = p_token and s.is_active = true
    on conflict (student_id, subject_id) do update set is_active = true
$$;

create procedure usp_student_deletenote(p_note_id int, p_token text)
language sql as $$
    update student_notes set is_active = false
    where note_id = p_note_id
      and student_id in (select student_id from student_master where unique_key = p_token)
$$;
